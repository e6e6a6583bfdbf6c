/*
 * Runs both base scans each frame, but its detection callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class PlayerFOV : FieldOfView2D
{
    protected override void OnObjectDetectedInCone(GameObject obj)
    {

    }

    protected override void OnObjectDetectedInCircle(GameObject obj)
    {
  
    }
}
