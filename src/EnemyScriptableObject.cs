using UnityEngine; 
using UnityEngine.AI; // Required for ObstacleAvoidanceType enum

[CreateAssetMenu(fileName = "Enemy Configuration", menuName = "ScriptableObjects/Enemy Configuration")]
public class EnemyScriptableObject : ScriptableObject
{
    public float stoppingDistance; 
    public float loseTargetTimer;  
    public float searchTimer;
    public float searchPointWaitTimer;
    public EnemyState currentState;
    
    [Header("Cone Detection Settings")]
    public LayerMask coneTargetMask;
    public LayerMask coneObstacleMask;
    
    [Header("Circle Detection Settings")]
    public LayerMask circleTargetMask;
    public LayerMask circleObstacleMask;
    
    // --- SPECIFIC ATTACK & MOVEMENT PROPERTIES ---
    [Header("Base Enemy Stats")]
    public int health = 100;
    public float attackDelay = 0.5f;        // Time between attacks
    public float damage = 5f;               // Damage per attack
    public float speed = 2.5f;              // Movement speed
    public float attackRadius = 1.5f;       // The radius of the attack's CircleCollider2D
    public float acceleration = 8f;
    public float angularSpeed = 120f;
    
    // --- AI BEHAVIOR SETTINGS ---
    [Header("AI Settings")]
    public float loseTargetDelay = 3f;      // Time before losing an untracked target
    public float aiUpdateInterval = 0.1f;
    
    // --- NAVMESH AGENT PHYSICS/OBSTACLE SETTINGS ---
    public int areaMask = -1;               // All NavMesh areas are walkable
    public int avoidancePriority = 50;
    public float baseOffset = 0.5f;
    public float height = 2.0f;             // Used for obstacle avoidance calculations
    public float radius = 0.5f;             // Required for agent to fit through gaps
    public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
    
    // --- PATROL SETTINGS ---
    [Header("Patrol Settings")]
    public float lookAroundDuration = 2f;   // How long the enemy spins on the spot.
    public float lookAroundSpeed = 90f;     // How fast the enemy rotates (degrees per second).
    public float patrolRadius = 3f;
    public float patrolDuration = 5f;
    public float patrolPointWaitTime = 1f;
    
    [Header("Unalert Vision Settings")]
    [Range(0f, 20f)]
    public float coneViewRadius = 5f;  // Max distance the enemy can see
    [Range(0f, 360f)]
    public float coneViewAngle = 90f;   // The FOV angle (e.g., 90 degrees means a 45-degree cone on each side)
    public int coneRayCount = 50;       // How many rays to calculate in the cone (more rays = more detail)
    
    public float circleRadius = 2f;
    public int circleRayCount = 60;
    
    // ALERT mode varialbes
    [Header("Alert Vision Settings")]
    [Range(0f, 20f)]
    public float alertConeViewRadius = 5f;  // Max distance the enemy can see
    [Range(0f, 360f)]
    public float alertConeViewAngle = 90f;   // The FOV angle (e.g., 90 degrees means a 45-degree cone on each side)
    [Range(0f, 360f)]
    public int alertConeRayCount = 50;       // How many rays to calculate in the cone (more rays = more detail)
    
    [Range(0f,20f)]
    public float alertCircleRadius = 2f;
    [Range(0f,360f)]
    public int alertCircleRayCount = 60;
    
    [Range(0, 20f)]
    public int alertTime = 5;
}
