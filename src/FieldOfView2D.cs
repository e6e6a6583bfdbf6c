using UnityEngine;

public abstract class FieldOfView2D : MonoBehaviour
{
    [Header("Cone Vision Settings")]
    public float coneViewRadius = 5f;          // Radius of the cone view
    [Range(0f, 360f)]
    public float coneViewAngle = 90f;          // Field of view angle for the cone
    public int coneRayCount = 50;

    [Header("Circle Vision Settings")]
    public float circleRadius = 2f;            // Radius of the circular vision
    public int circleRayCount = 60;

    [Header("Detection Masks")]
    public LayerMask coneTargetMask;           // Layers to look for in the cone vision
    public LayerMask coneObstacleMask;         // Layers considered as obstacles for the cone vision
    public LayerMask circleTargetMask;         // Layers to look for in the circle vision
    public LayerMask circleObstacleMask;       // Layers considered as obstacles for the circle vision


    private protected float coneAngleStep;                 // Pre-calculated angle step for cone
    private float coneAngle;
    private float coneStartAngle;
    private Vector2 coneDir;
    private RaycastHit2D coneHit;

    private protected float circleAngleStep;               // Pre-calculated angle step for circle
    private float circleAngle;
    private Vector2 circleDir;
    private RaycastHit2D circleHit;

    protected abstract void OnObjectDetectedInCone(GameObject obj);
    protected abstract void OnObjectDetectedInCircle(GameObject obj);

    protected virtual void Start()
    {
        // Pre-calculate angle steps
        circleAngleStep = 360f / circleRayCount;     // Number of degrees per ray
        coneAngleStep = coneViewAngle / coneRayCount;
    }

    protected virtual void Update()
    {
        // Cone detection in facing direction
        DetectConeView();

        // Circular detection around the object
        DetectCircleView();
    }

    /// <summary>
    /// Cast rays within a cone in the forward direction.
    /// </summary>
    protected virtual void DetectConeView()
    {
        coneStartAngle = -coneViewAngle / 2f;    // Start at the left edge of the cone

        for (int i = 0; i <= coneRayCount; i++)
        {
            coneAngle = coneStartAngle + i * coneAngleStep;  // Add angle step for each ray
            coneDir = DirFromAngle(coneAngle, false);  // Get direction of the ray
            coneHit = Physics2D.Raycast(transform.position, coneDir, coneViewRadius, coneTargetMask | coneObstacleMask);

            if (coneHit.collider != null)
            {
                Debug.DrawLine(transform.position, coneHit.point, Color.red);  // Draw the ray in red
                OnObjectDetectedInCone(coneHit.collider.gameObject);  // Call custom action for detected object
            }
            else
            {
                Debug.DrawLine(transform.position, (Vector2)transform.position + coneDir * coneViewRadius, Color.yellow);  // Draw unobstructed ray
            }
        }
    }

    /// <summary>
    /// Cast rays in a circle around the object.
    /// </summary>
    protected virtual void DetectCircleView()
    {
        for (int i = 0; i < circleRayCount; i++)
        {
            circleAngle = i * circleAngleStep;  // Calculate angle based on pre-calculated step
            circleDir = DirFromAngle(circleAngle, true);  // Get direction of the ray
            circleHit = Physics2D.Raycast(transform.position, circleDir, circleRadius, circleTargetMask | circleObstacleMask);

            if (circleHit.collider != null)
            {
                Debug.DrawLine(transform.position, circleHit.point, Color.cyan);  // Draw the ray in cyan
                OnObjectDetectedInCircle(circleHit.collider.gameObject);  // Call custom action for detected object
            }
            else
            {
                Debug.DrawLine(transform.position, (Vector2)transform.position + circleDir * circleRadius, Color.blue);  // Draw unobstructed ray
            }
        }
    }

    /// <summary>
    /// Helper function to get a direction from an angle.
    /// </summary>
    /// <param name="angleInDegrees">The angle in degrees.</param>
    /// <param name="isGlobal">Whether to use global or local rotation.</param>
    /// <returns>Direction as a Vector2.</returns>
    protected Vector2 DirFromAngle(float angleInDegrees, bool isGlobal)
    {
        if (!isGlobal)
        {
            angleInDegrees += transform.eulerAngles.z;
        }
        return new Vector2(Mathf.Cos(angleInDegrees * Mathf.Deg2Rad), Mathf.Sin(angleInDegrees * Mathf.Deg2Rad));
    }
}
