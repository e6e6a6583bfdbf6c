using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MitosisExplosion : AttackRadius
{
    [Header("Explosion Settings")]
    [Tooltip("The key for the particle effect in the PrefabDB.")]
    public string explosionEffectKey = "WeirdoDeath";

    /// <summary>
    /// This is the main public method that gets called.
    /// </summary>
    public void Explode()
    {
        // Get and request the particle effect
        GameObject explosionPrefab = ResourceManager.Instance.GetParticlePrefab(explosionEffectKey);
        if (explosionPrefab != null)
        {
            ParticleManager.RequestParticle(explosionPrefab, transform.position, Quaternion.identity);
        }

        // Create a copy of the list to avoid issues if the list changes while iterating
        List<IDamageable> damageablesCopy = new List<IDamageable>(damageables);
        Debug.Log("Exploding and damaging " + damageablesCopy.Count + " targets.");
        
        // Damage everything that was inside the trigger when the explosion began
        foreach (IDamageable damageable in damageablesCopy)
        {
            // just check if the object is active before damaging it
            if (damageable != null && damageable.GetTransform().gameObject.activeInHierarchy)
            {
                damageable.TakeDamage((int)damage);
                Debug.Log("damaged " + damageable.GetTransform().name + " for " + damage);
                InvokeOnAttack(damageable);
            }
        }
    }

    /// <summary>
    /// We override the Attack coroutine to prevent any repeated attacks.
    /// The explosion is a one-shot event.
    /// </summary>
    protected override IEnumerator Attack()
    {
        // Do nothing. This coroutine will not repeat.
        yield return null;
    }
}
