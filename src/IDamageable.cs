/*
 * Anything that takes damage: the player, enemies and whatever attacks and bullets look for on
 * what they touch.
 */
using UnityEngine;

public interface IDamageable
{
    void TakeDamage(int damage);
    Transform GetTransform();
}
