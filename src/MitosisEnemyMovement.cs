/*
 * Extends enemy movement for self-cloning enemies that choose a state every frame. The state comes
 * from the manager's rush flag and from whether this enemy has a target. While rushing, the enemy
 * charges the player at 1.5 times speed. While kiting, it orbits and clones itself at intervals,
 * and while idle it clears its path. Registering on enable and deregistering on disable keep the
 * manager's count equal to the live clones, and that count triggers the rush and caps cloning.
 */
using UnityEngine;
using UnityEngine.AI;

public class MitosisEnemyMovement : EnemyMovement
{
    [Header("Mitosis Settings")]
    [Tooltip("Time in seconds between each multiplication attempt.")]
    public float multiplicationInterval = 8f;
    [Tooltip("How far from the parent the new clone will spawn.")]
    public float spawnRadius = 1.5f;
    [Tooltip("The prefab of this enemy, used for spawning copies.")]
    public GameObject enemyPrefab;

    private float multiplicationTimer;
    private float originalSpeed;
    private bool wasRushing;

    // Helper property to get a typed reference to the Weirdo component
    public WeirdoEnemy weirdoEnemy => enemy as WeirdoEnemy;

    protected virtual void Awake()
    {
        defaultState = EnemyState.Idle; // Sets the base default
        // The first timer is randomized, for example 4 to 8 seconds for an interval of 8, so
        // clones do not all multiply on the same frame.
        multiplicationTimer = Random.Range(multiplicationInterval * 0.5f, multiplicationInterval);
    }

    protected override void Start()
    {
        base.Start();
        // This is read after base.Start so the rush speed is always scaled from the base value.
        originalSpeed = agent.speed;
    }

    protected virtual void OnEnable()
    {
        MitosisEnemyManager.RegisterEnemy(this);
    }

    protected virtual void OnDisable()
    {
        MitosisEnemyManager.DeregisterEnemy(this);
    }

    protected override void Update()
    {
        // Check the global manager for state changes first
        if (MitosisEnemyManager.IsRushActive)
        {
            // The global rush overrides kiting on every frame while the flag is up.
            weirdoEnemy.currentState = EnemyState.Rushing;
        }
        else if (target != null)
        {
            // Player is in VisionCone, but manager hasn't triggered global rush yet
            if (wasRushing)
            {
                // Speed is restored only on the way back to kiting, which can happen only after
                // the manager's ResetState lowers the flag.
                agent.speed = originalSpeed; // Reset speed after a global rush ends
                wasRushing = false;
            }
            weirdoEnemy.currentState = EnemyState.Kiting;
        }
        else
        {
            weirdoEnemy.currentState = EnemyState.Idle;
        }

        switch (weirdoEnemy.currentState)
        {
            case EnemyState.Rushing:
                HandleRushing();
                wasRushing = true;
                break;
            case EnemyState.Kiting:
                HandleOrbiting();
                HandleMultiplication();
                break;
            case EnemyState.Idle:
                if (agent.hasPath) agent.ResetPath();
                break;
        }

        UpdateAnimation();
    }

    private void HandleRushing()
    {
        // If the target was not set, grab the singleton from the manager
        if (MitosisEnemyManager.PlayerTarget != null)
        {
            SetTarget(MitosisEnemyManager.PlayerTarget.gameObject);
        }

        if (target == null) return;

        // This is set from originalSpeed each frame, so it does not compound; for example, 3.5
        // becomes 5.25.
        agent.speed = originalSpeed * 1.5f;
        agent.SetDestination(target.transform.position);
    }

    private void HandleMultiplication()
    {
        multiplicationTimer -= Time.deltaTime;
        if (multiplicationTimer <= 0)
        {
            // The timer resets even when the cap blocks cloning, so the next attempt waits a full
            // interval.
            multiplicationTimer = multiplicationInterval;
            // Cloning happens only below the threshold: with a threshold of 10 and 9 active, one
            // more clone is made, and reaching 10 raises the rush on the manager's next Update.
            if (MitosisEnemyManager.Instance.rushThreshold > MitosisEnemyManager.activeEnemies.Count)
            {
                Multiply();
            }
        }
    }

    private void Multiply()
    {
        if (enemyPrefab == null)
        {
            Debug.LogError("Enemy Prefab is not assigned in the Inspector!", this);
            return;
        }

        // The offset is normalized onto a circle of spawnRadius, and the NavMesh search then
        // reaches up to spawnRadius from that point, so a clone can land up to twice spawnRadius
        // from its parent.
        Vector3 randomOffset = (Vector3)(Random.insideUnitCircle.normalized * spawnRadius);

        if (NavMesh.SamplePosition(transform.position + randomOffset, out NavMeshHit hit, spawnRadius, NavMesh.AllAreas))
        {
            // The new instance registers itself with the manager through its own OnEnable.
            Instantiate(enemyPrefab, hit.position, Quaternion.identity);
        }
        else
        {
            Debug.LogWarning(name + " failed to find a valid spawn position on the NavMesh.", this);
        }
    }
}
