using UnityEngine;
using UnityEngine.Tilemaps;

// The RequireComponent attribute ensures this script can only be attached to a GameObject with a Grid component.
[RequireComponent(typeof(Grid))]
public class GridTilemapCompressor : MonoBehaviour
{
    /// <summary>
    /// This method is exposed to the Unity Editor's component context menu.
    /// Right-clicking the script component in the Inspector will show this option.
    /// </summary>
    [ContextMenu("Compress All Child Tilemap Bounds")]
    public void CompressAllChildBounds()
    {
        // Get an array of all Tilemap components that are children of this GameObject.
        // The 'true' argument includes inactive children in the search.
        Tilemap[] childTilemaps = GetComponentsInChildren<Tilemap>(true);

        if (childTilemaps.Length == 0)
        {
            Debug.LogWarning("No child Tilemaps were found on this Grid object.", this.gameObject);
            return;
        }

        Debug.Log($"Found {childTilemaps.Length} Tilemap(s) under '{this.gameObject.name}'. Starting compression...", this.gameObject);

        int tilemapsCompressed = 0;
        // Loop through each found Tilemap.
        foreach (Tilemap tilemap in childTilemaps)
        {
            if (tilemap != null)
            {
                // Call the compression method on the individual Tilemap.
                tilemap.CompressBounds();
                Debug.Log("Successfully compressed bounds for '" + tilemap.gameObject.name + "'.", tilemap.gameObject);
                tilemapsCompressed++;
            }
        }

        Debug.Log($"Finished. Compressed bounds for {tilemapsCompressed} Tilemap(s).", this.gameObject);
    }
}
