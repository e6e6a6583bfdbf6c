using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class RangedAttackRadius : AttackRadius
{
    [Tooltip("The enemy bullet prefab.")]
    public EnemyBullet bulletPrefab;
    // The offset from the enemy's origin where bullets will appear.
    public Vector3 bulletSpawnOffset = new Vector3(0, 0.5f, 0);
    public LayerMask playerMask;
    [SerializeField]public float circlecastRadius = 0.1f;
    [SerializeField] private string shootSoundKey = "SlimeSpitting";
    // The object pools
    public ObjectPool BulletPool;
    public ObjectPool DamageZonePool;
    
    public IDamageable targetDamageable;
    public NavMeshAgent agent;
    public Enemy enemy;
    
    private RaycastHit2D hit;
    
    protected override void Awake()
    {
        base.Awake();
        BulletPool = ObjectPool.CreateInstance(bulletPrefab, 10, false);
        DamageZonePool = ObjectPool.CreateInstance(bulletPrefab.damageZonePrefab, 10, false);
    }

    protected override IEnumerator Attack()
    {
        WaitForSeconds wait = new WaitForSeconds(attackDelay);
        while (damageables.Count > 0)
        {
            targetDamageable = null;
            for (int i = 0; i < damageables.Count; i++)
            {
                // Check for line of sight before targeting a damageable
                if (HasLineOfSight(damageables[i].GetTransform()) && enemy.currentState == EnemyState.Kiting)
                {
                    targetDamageable = damageables[i];
                    InvokeOnAttack(damageables[i]);
                    // Stop the agent, but stay in Chasing state
                    agent.isStopped = true;
                    agent.ResetPath();

                    break; // Found a target, stop searching
                }
            }

            // If we found a valid target inside the loop
            if (targetDamageable != null)
            {
                PoolableObject bullet = BulletPool.GetObject();
                if (bullet != null)
                {
                    AudioManager.PlaySFX(shootSoundKey, this.transform.position);
                    
                    // Get components from the pooled bullet
                    EnemyBullet enemyBullet = bullet.GetComponent<EnemyBullet>();
                    enemyBullet.DamageZonePool = DamageZonePool; // Assign the damage zone pool

                    // Set the position with the firePoint offset
                    enemyBullet.transform.position = transform.position + bulletSpawnOffset;

                    // Calculate shooting direction towards the target.
                    Vector2 shootDirection = (targetDamageable.GetTransform().position - transform.position).normalized;

                    // Set the bullet's rotation and velocity for flying motion.
                    enemyBullet.transform.right = shootDirection;
                    enemyBullet.rb.linearVelocity = shootDirection * enemyBullet.speed;
                }
            }
            else
            {
                // No one is in the line of sight, resume movement
                agent.isStopped = false;
            }
        
            yield return wait;

            // After shooting, re-validate our target. Ensure it's still valid and in sight.
            if (targetDamageable == null || !HasLineOfSight(targetDamageable.GetTransform()))
            {
                agent.isStopped = false; // Resume movement if target is invalid or no line of sight
            }
        
            // Clean up the list of any damageables that are no longer active
            damageables.RemoveAll(DisabledDamageables);
        }
        // Loop has exited because the list is empty, resume movement
        agent.isStopped = false;
        attackCoroutine = null;
    }
    
    // Circlecast to check if there are any obstacles between the enemy and the target.
    private bool HasLineOfSight(Transform target)
    {
        hit = Physics2D.CircleCast((transform.position + bulletSpawnOffset), circlecastRadius, (target.position - transform.position).normalized, gameObject.GetComponent<CircleCollider2D>().radius, playerMask);
        Debug.DrawLine((Vector2)(transform.position + bulletSpawnOffset), target.position, Color.red, 1f);

        if(hit && hit.collider.TryGetComponent<IDamageable>(out var damageable))
        {
            if(damageable.GetTransform() == target)
            {
                return true;
            }
        }

        return false;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Only add if it's a new target
        if (other.TryGetComponent<IDamageable>(out var d) && !damageables.Contains(d))
        {
            damageables.Add(d);
            if (attackCoroutine == null)
            {
                attackCoroutine = StartCoroutine(Attack());
            }
        }
    }
    
    protected override void OnTriggerExit2D(Collider2D other)
    {
        base.OnTriggerExit2D(other);
        if (attackCoroutine == null)
        {
            // Scenario for when the attack coroutine has finished and the player is no longer in sight, we make sure that the enemy will resume movement.
            agent.enabled = true;
            agent.isStopped = false;
        }
    }
}
