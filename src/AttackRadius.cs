/*
 * Keeps a list of damageable objects inside a 2D trigger circle and repeatedly hits the nearest
 * one while any remain. Entering the trigger adds a target and starts the attack coroutine if none
 * is running. Leaving it removes the target and stops the coroutine once the list is empty. Each
 * pass of the loop damages the closest target, raises onAttack, waits attackDelay, then drops
 * targets whose objects went inactive. Derived classes can override Attack and use InvokeOnAttack
 * to raise the event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(CircleCollider2D))]
public class AttackRadius : MonoBehaviour
{
    public delegate void AttackEvent(IDamageable damagable); // This delegate defines the type of method (signature) that can call the event (i.e. subscribe to it)
    public event AttackEvent onAttack; // This is the event that other scripts can subscribe to
    public CircleCollider2D attackCollider;
    public float damage = 10f;
    public float attackDelay = 0.5f;
    
    protected List<IDamageable> damageables = new List<IDamageable>();
    protected Coroutine attackCoroutine;

    protected virtual void Awake()
    {
        attackCollider = GetComponent<CircleCollider2D>();
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        IDamageable damageable = other.GetComponent<IDamageable>();
        if (damageable != null)
        {
            damageables.Add(damageable);
            Debug.Log("Added damageable: " + damageable.GetTransform().name);

            // The null check keeps only one attack loop running, and the coroutine clears this
            // field itself when the list empties.
            if(attackCoroutine == null)
            {
                attackCoroutine = StartCoroutine(Attack());
            }
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        IDamageable damageable = other.GetComponent<IDamageable>();
        if (damageable != null)
        {
            damageables.Remove(damageable);

            if(damageables.Count == 0 && attackCoroutine != null)
            {
                StopCoroutine(attackCoroutine);
                attackCoroutine = null;
            }
        }
    }

    protected virtual IEnumerator Attack()
    {
        // The wait is built once, so a change to attackDelay only takes effect when a new loop
        // starts.
        WaitForSeconds wait = new WaitForSeconds(attackDelay);

        while (damageables.Count > 0)
        {
            IDamageable closestDamageable = null;
            float closestDistance = float.MaxValue;

            foreach (IDamageable damageable in damageables)
            {
                float distance = Vector3.Distance(transform.position, damageable.GetTransform().position);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestDamageable = damageable;
                }
            }
            
            if (closestDamageable != null)
            {
                // The cast truncates the damage, so 10.9 becomes 10.
                closestDamageable.TakeDamage((int)damage);
                InvokeOnAttack(closestDamageable);
            }
        
            yield return wait;

            // This runs after the wait, so a target disabled during the wait is dropped before the
            // next pass, and an emptied list ends the loop.
            damageables.RemoveAll(DisabledDamageables);
        }        
        attackCoroutine = null;
    }


    protected virtual bool DisabledDamageables(IDamageable damageable)
    {
        return damageable != null && !damageable.GetTransform().gameObject.activeInHierarchy;
    }

    protected void InvokeOnAttack(IDamageable damageable) // Lets derived classes raise the event
        {
            onAttack?.Invoke(damageable);
        }
}
