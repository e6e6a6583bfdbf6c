/*
 * Moves a 2D enemy with a NavMeshAgent toward or around a target and feeds the Animator. Each
 * Update with a target first replaces None or Idle with defaultState, then runs chasing or
 * orbiting; other states leave the agent as it is. Without a target the state becomes Idle and any
 * path is cleared. The animation is updated every frame from the agent's velocity, snapped to one
 * of four directions. Subclasses can override Start, Update and both movement handlers.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent), typeof(Rigidbody2D))]
public class EnemyMovement : MonoBehaviour
{
    [Header("Core Components")]
    public Enemy enemy;
    public NavMeshAgent agent;
    public GameObject target;
    public Rigidbody2D rb;
    public Animator animator;

    [Header("Behavior Setup")]
    [Tooltip("The default state for this enemy when it has a target.")]
    public EnemyState defaultState;
    
    // Animation Hashes for better performance
    private readonly int IsMovingHash = Animator.StringToHash("IsMoving");
    private readonly int MoveXHash = Animator.StringToHash("x");
    private readonly int MoveYHash = Animator.StringToHash("y");

    [Header("Orbiting/Kiting Settings")]
    [Tooltip("The ideal distance to keep from the target when kiting/orbiting.")]
    public float orbitDistance = 5f;
    [Tooltip("How close the enemy can get to the ideal orbit distance before adjusting.")]
    public float orbitDistanceDeadZone = 1f;

    protected virtual void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();

        // These settings stop the agent from rotating the transform or reorienting it to the
        // NavMesh's up axis, so movement stays in the XY plane.
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        
        if (rb != null)
        {
            // A kinematic body is not moved by physics, so it does not fight the agent as it moves
            // the transform.
            rb.bodyType = RigidbodyType2D.Kinematic;
        }
    }

    protected virtual void Update()
    {
        if (target != null)
        {
            // States other than Chasing and Kiting fall through the switch below, and no movement
            // is issued for them.
            if (enemy.currentState == EnemyState.None || enemy.currentState == EnemyState.Idle)
            {
                enemy.currentState = defaultState;
            }

            switch (enemy.currentState)
            {
                case EnemyState.Chasing:
                    HandleChasing();
                    break;
                case EnemyState.Kiting:
                    HandleOrbiting();
                    break;
            }
        }
        else
        {
            enemy.currentState = EnemyState.Idle;
            if (agent.hasPath)
            {
                agent.ResetPath();
            }
        }
        
        // Always call the animation update logic at the end of the frame
        UpdateAnimation();
    }
    
    public void SetTarget(GameObject newTarget)
    {
        target = newTarget;
    }

    #region Movement Logic

    protected virtual void HandleChasing()
    {
        if (target == null) return;

        // Vector2.Distance ignores z, so height differences do not count toward the stopping
        // distance.
        if (Vector2.Distance(transform.position, target.transform.position) > agent.stoppingDistance)
        {
            agent.SetDestination(target.transform.position);
        }
        else if (agent.hasPath)
        {
            agent.ResetPath(); // Stop if close enough
        }
    }

    protected virtual void HandleOrbiting()
    {
        if (target == null) return;

        Vector3 currentPosition = transform.position;
        Vector3 targetPosition = target.transform.position;
        float distanceToTarget = Vector2.Distance(currentPosition, targetPosition);
        Vector3 directionToTarget = (targetPosition - currentPosition).normalized;
        Vector3 directionAwayFromTarget = -directionToTarget;

        // Example: with orbitDistance 5 and a dead zone of 1, a distance above 6 moves closer,
        // below 4 backs off, and anything from 4 to 6 strafes.
        if (distanceToTarget > orbitDistance + orbitDistanceDeadZone) // Move Closer
        {
            // The destination is the point orbitDistance units from the target on the enemy's
            // current side, so the approach ends in the ring and not on the target.
            Vector3 moveDestination = targetPosition + (directionAwayFromTarget * orbitDistance);
            agent.SetDestination(moveDestination);
        }
        else if (distanceToTarget < orbitDistance - orbitDistanceDeadZone) // Move Further Away
        {
            // Backing off aims only 2 units away, and the step is worked out again each frame
            // until the distance is back inside the dead zone.
            Vector3 moveDestination = currentPosition + (directionAwayFromTarget * 2f);
            agent.SetDestination(moveDestination);
        }
        else // Standoff / Circle Strafe
        {
            // The direction to the target is turned 90 degrees counterclockwise, so (1,0) becomes
            // (0,1), and the enemy circles counterclockwise, aiming one unit ahead each frame.
            Vector3 strafeDirection = new Vector3(-directionToTarget.y, directionToTarget.x, 0);
            agent.SetDestination(currentPosition + strafeDirection);
        }
    }

    #endregion

    #region Animation Handling

    protected void UpdateAnimation()
    {
        if (animator == null) return;

        // Use the agent's velocity for a more reliable indicator of movement, especially with pathfinding
        Vector2 velocity = agent.velocity;
        
        // A small threshold to prevent animation stuttering when nearly stationary
        bool isMoving = velocity.sqrMagnitude > 0.1f; 

        animator.SetBool(IsMovingHash, isMoving);

        if (isMoving)
        {
            // Snap velocity to the nearest cardinal direction (-1, 0, or 1) to ensure crisp animations
            Vector2 directionForAnim = (Mathf.Abs(velocity.x) > Mathf.Abs(velocity.y)) 
                ? new Vector2(Mathf.Sign(velocity.x), 0) 
                : new Vector2(0, Mathf.Sign(velocity.y));

            // When the enemy is not moving, x and y are not updated, so the Animator keeps the
            // last facing direction.
            animator.SetFloat(MoveXHash, directionForAnim.x);
            animator.SetFloat(MoveYHash, directionForAnim.y);
        }
    }

    #endregion
}
