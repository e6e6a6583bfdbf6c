using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBullet : BaseBullet
{
    [Header("Enemy-Specific Settings")]
    [Tooltip("The damage zone prefab to spawn on impact.")]
    public DamageZone damageZonePrefab;
    [Tooltip("The object pool for the damage zones.")]
    public ObjectPool DamageZonePool;
    public Vector3 impactOffset = new Vector3(0, 0, 0.1f);
    
    [Tooltip("How long the bullet lasts before being disabled.")]
    [SerializeField] private float lifetime = 5f;
    
    private Coroutine _disableCoroutine;

    protected void OnEnable()
    {
        // Start the lifetime coroutine when the bullet is enabled
        _disableCoroutine = StartCoroutine(DisableAfterTime());
    }
    
    public override void OnDisable()
    {
        // Stop the coroutine if the bullet is disabled for another reason (i.e., impact)
        if (_disableCoroutine != null)
        {
            StopCoroutine(_disableCoroutine);
            _disableCoroutine = null;
        }
        base.OnDisable();
    }

    protected override void HandleImpact()
    {
        // Request a damage zone from its dedicated pool
        PoolableObject zone = DamageZonePool.GetObject();
        if (zone != null)
        {
            zone.transform.position = transform.position + impactOffset;
            zone.gameObject.SetActive(true);
        }
        
        base.HandleImpact();
    }

    private IEnumerator DisableAfterTime()
    {
        yield return new WaitForSeconds(lifetime);
        gameObject.SetActive(false);
    }
}
