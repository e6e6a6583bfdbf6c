/*
 * Player bullet that keeps BaseBullet's damage, bounce and disable behaviour unchanged.
 */
using UnityEngine;

public class PlayerBullet : BaseBullet
{
    
}
