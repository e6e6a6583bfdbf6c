/*
 * Gives an enemy a field of view that runs only the circular scan each frame. When that scan hits
 * the Player-tagged object, it switches the cone and circle settings to the alert values. It also
 * hands the player to the movement component if that component has no target yet. Start saves the
 * default settings so ResetRadiusAndAngle can restore them.
 */
using UnityEngine;

public class EnemyFOV : FieldOfView2D
{
    public float alertConeViewRadius = 10f;
    public float alertConeViewAngle = 150f;
    public float alertCircleRadius = 4f;
    public int alertConeRayCount = 50;
    public int alertCircleRayCount = 60;

    public EnemyMovement movement;

    private float defaultConeViewRadius;
    private float defaultConeViewAngle;
    private float defaultCircleRadius;
    public int defaultConeRayCount;
    public int defaultCircleRayCount;

    private bool targetSeen = false;

    /// <summary>
    /// Base Start is not called, so the angle steps are computed here; for example, 90 degrees over
    /// 50 rays gives 1.8 degrees per ray.
    /// </summary>
    protected override void Start()
    {
        defaultConeViewRadius = coneViewRadius;
        defaultConeViewAngle = coneViewAngle;
        defaultCircleRadius = circleRadius;
        defaultConeRayCount = coneRayCount;
        defaultCircleRayCount = circleRayCount;

        // Initialize angle step based on default values
        coneAngleStep = coneViewAngle / coneRayCount;
        circleAngleStep = 360f / circleRayCount; // 360 degrees around for circle detection
    }

    /// <summary>
    /// Replaces the base Update, so no cone rays are cast and OnObjectDetectedInCone is not reached
    /// from here.
    /// </summary>
    protected override void Update()
    {
        DetectCircleView();
    }

    protected override void OnObjectDetectedInCone(GameObject obj)
    {

    }

    protected override void OnObjectDetectedInCircle(GameObject obj)
    {
        if (obj.CompareTag("Player"))
        {
            targetSeen = true;
            // This runs for every ray that hits the player in a frame, and repeating it just
            // reassigns the same values.
            UpdateRadiusAndAngle();

            // A target that is already set is kept and not replaced by the player.
            if (movement.target == null)
            {
                movement.SetTarget(obj);
            }
        }
    }

    private void UpdateRadiusAndAngle()
    {
        coneViewRadius = alertConeViewRadius;
        coneViewAngle = alertConeViewAngle;
        circleRadius = alertCircleRadius;
        coneRayCount = alertConeRayCount;
        circleRayCount = alertCircleRayCount;

        // Recalculate angle steps
        coneAngleStep = coneViewAngle / coneRayCount;
        circleAngleStep = 360f / circleRayCount;
    }

    private void ResetRadiusAndAngle()
    {
        coneViewRadius = defaultConeViewRadius;
        coneViewAngle = defaultConeViewAngle;
        circleRadius = defaultCircleRadius;
        coneRayCount = defaultConeRayCount;
        circleRayCount = defaultCircleRayCount;

        // Recalculate angle steps
        coneAngleStep = coneViewAngle / coneRayCount;
        circleAngleStep = 360f / circleRayCount;
    }
}
