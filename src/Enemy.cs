/*
 * A pooled enemy that copies its health, state, NavMeshAgent settings, attack settings and vision
 * settings from an EnemyScriptableObject each time it is enabled, so a reused instance starts
 * fresh. TakeDamage lowers health. At zero or below it tells EnemyWaveSpawner, plays the death
 * sound and particle, and deactivates itself for reuse; otherwise it plays the hit sound.
 * OnDisable turns the agent off, so the spawner must turn it back on after placing the enemy.
 */
using UnityEngine;
using UnityEngine.AI;

public class Enemy : PoolableObject, IDamageable
{
    public EnemyMovement movement;
    public EnemyState currentState;
    public EnemyFOV enemyFOV;
    public AttackRadius attackRadius;
    public NavMeshAgent agent;
    public EnemyScriptableObject enemyScriptableObject;

    public int health = 100;
    
    [SerializeField] private string deathEffectKey = "SlimeDeath";

    [SerializeField] protected string fleshyEnemyDeath = "FleshyEnemyDeath";
    [SerializeField] protected string fleshyEnemyHit = "FleshyEnemyHit";

    /// <summary>
    /// This runs on every activation from the pool, so health and state from a previous life never
    /// carry over.
    /// </summary>
    public virtual void OnEnable()
    {
        SetupAgentFromConfiguration();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // The agent stays off while the enemy is pooled; EnemySpawner.DoSpawnEnemy turns it back
        // on after Warp.
        agent.enabled = false;
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Syncs all gameplay and AI properties from the ScriptableObject.
    /// </summary>
    public virtual void SetupAgentFromConfiguration()
    {
        // Set starting state
        currentState = enemyScriptableObject.currentState;
        // Health is reset from the config here, not from the field's default of 100.
        health = enemyScriptableObject.health;

        // Configure Agent & Components
        agent.acceleration = enemyScriptableObject.acceleration;
        agent.angularSpeed = enemyScriptableObject.angularSpeed;
        agent.areaMask = enemyScriptableObject.areaMask;
        agent.avoidancePriority = enemyScriptableObject.avoidancePriority;
        agent.baseOffset = enemyScriptableObject.baseOffset;
        agent.height = enemyScriptableObject.height;
        agent.obstacleAvoidanceType = enemyScriptableObject.obstacleAvoidanceType;
        agent.radius = enemyScriptableObject.radius;
        agent.speed = enemyScriptableObject.speed;
        agent.stoppingDistance = enemyScriptableObject.stoppingDistance;

        // The attack range is applied by resizing the AttackRadius collider itself.
        attackRadius.attackCollider.radius = enemyScriptableObject.attackRadius;
        attackRadius.attackDelay = enemyScriptableObject.attackDelay; 
        attackRadius.damage = enemyScriptableObject.damage;

        // Set Core References
        movement.agent = agent;

        // Pass FOV Configuration
        enemyFOV.coneTargetMask = enemyScriptableObject.coneTargetMask;
        enemyFOV.coneObstacleMask = enemyScriptableObject.coneObstacleMask;
        enemyFOV.circleTargetMask = enemyScriptableObject.circleTargetMask;
        enemyFOV.circleObstacleMask = enemyScriptableObject.circleObstacleMask;
        enemyFOV.coneViewAngle = enemyScriptableObject.coneViewAngle;
        enemyFOV.coneViewRadius = enemyScriptableObject.coneViewRadius;
        enemyFOV.coneRayCount = enemyScriptableObject.coneRayCount;
        enemyFOV.circleRadius = enemyScriptableObject.circleRadius;
        enemyFOV.circleRayCount = enemyScriptableObject.circleRayCount;
        enemyFOV.alertConeViewAngle = enemyScriptableObject.alertConeViewAngle;
        enemyFOV.alertConeViewRadius = enemyScriptableObject.alertConeViewRadius;
        enemyFOV.alertConeRayCount = enemyScriptableObject.alertConeRayCount;
        enemyFOV.alertCircleRadius = enemyScriptableObject.alertCircleRadius;
        enemyFOV.alertCircleRayCount = enemyScriptableObject.alertCircleRayCount;
    }

    /// <summary>
    /// Example: with 100 health and hits of 30, health goes 70, 40, 10, and the fourth hit brings
    /// it to -20, which takes the death branch.
    /// </summary>
    public virtual void TakeDamage(int damage)
    {
        health -= damage;
        if (health <= 0)
        {
            // The wave spawner is notified before the object is deactivated.
            EnemyWaveSpawner.instance.OnEnemyDefeated();
            AudioManager.PlaySFX(fleshyEnemyDeath, gameObject.transform.position);

            // Request the death particle effect
            GameObject deathParticlePrefab = ResourceManager.Instance.GetParticlePrefab(deathEffectKey);
            if (deathParticlePrefab != null)
            {
                ParticleManager.RequestParticle(deathParticlePrefab, transform.position, Quaternion.identity);
            }
        
            // Return enemy to the pool
            gameObject.SetActive(false);
        }
        else
        {
            AudioManager.PlaySFX(fleshyEnemyHit, gameObject.transform.position);
        }
    }

    // IDamageable interface requires this method.
    public Transform GetTransform() => this.transform;
}
