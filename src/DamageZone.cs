/*
 * Defines a pooled 2D trigger zone that, while enabled, damages every IDamageable inside it on a
 * fixed interval and deactivates itself after `duration` seconds. The trigger callbacks keep the
 * target list current, and the damage coroutine reads that list on each tick. OnEnable resets the
 * damage and the list and starts both coroutines. OnDisable stops them and clears the list, so
 * each reuse from the pool starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageZone : PoolableObject
{
    [Header("Damage Settings")]
    [Tooltip("The initial damage dealt per tick.")]
    public int initialDamage = 5;
    [Tooltip("The time in seconds between each damage tick.")]
    public float damageInterval = 1f;
    [Tooltip("Should the damage increase with each tick?")]
    public bool damageIncreases = false;
    [Tooltip("The amount to increase damage by each tick if damageIncreases is true.")]
    public int damageIncreaseAmount = 2;
    [SerializeField] private string playerHitKey = "PlayerHit";

    [Header("Lifetime Settings")]
    [Tooltip("How long the damage zone remains active.")]
    public float duration = 3f;

    private List<IDamageable> _targetsInZone = new List<IDamageable>();
    private Coroutine _damageCoroutine;
    private Coroutine _disableCoroutine;
    /// <summary>
    /// Damage for the next tick. It resets to initialDamage on each enable and, when
    /// damageIncreases is set, grows after every tick; with 5 and 2 the ticks deal 5, 7, 9.
    /// </summary>
    private int _currentDamage;

    void OnEnable()
    {
        // Reset damage and target list
        _currentDamage = initialDamage;
        _targetsInZone.Clear();

        // Start coroutines
        _disableCoroutine = StartCoroutine(DisableAfterTime());
        // The first tick comes one damageInterval after enabling, not immediately.
        _damageCoroutine = StartCoroutine(DamageOverTime());

        if (AudioManager.Instance == null)
        {
            Debug.LogWarning("AudioManager instance is not available.");
        }
    }

    public override void OnDisable()
    {
        // Stop coroutines to prevent issues if disabled manually
        if (_disableCoroutine != null) StopCoroutine(_disableCoroutine);
        if (_damageCoroutine != null) StopCoroutine(_damageCoroutine);

        // Clear targets when the zone is disabled
        _targetsInZone.Clear();

        base.OnDisable();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.TryGetComponent<IDamageable>(out IDamageable target))
        {
            // The Contains check stops a target that enters again, or has several colliders, from
            // being listed twice and so damaged twice per tick.
            if (!_targetsInZone.Contains(target))
            {
                _targetsInZone.Add(target);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.TryGetComponent<IDamageable>(out IDamageable target))
        {
            // Removing a target that is not in the list does nothing.
            _targetsInZone.Remove(target);
        }
    }

    private IEnumerator DisableAfterTime()
    {
        yield return new WaitForSeconds(duration);
        gameObject.SetActive(false); // Disable instead of destroying
    }

    private IEnumerator DamageOverTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(damageInterval);

            // Iterate backwards to safely remove items from the list during iteration
            for (int i = _targetsInZone.Count - 1; i >= 0; i--)
            {
                // Targets that fail this check are dropped instead of damaged, and they come back
                // only through a new trigger enter.
                if (_targetsInZone[i] != null && _targetsInZone[i].GetTransform().gameObject.activeInHierarchy)
                {
                    _targetsInZone[i].TakeDamage(_currentDamage);
                }
                else
                {
                    // If the target is destroyed or inactive, remove it from the list
                    _targetsInZone.RemoveAt(i);
                }
            }

            // The increase is applied after the tick, so the first tick always uses initialDamage.
            if (damageIncreases)
            {
                _currentDamage += damageIncreaseAmount;
            }
        }
    }
}
