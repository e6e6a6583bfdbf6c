/*
 * Replaces the system cursor with the assigned texture at Start, its hotspot at the texture's
 * centre.
 */
using UnityEngine;

public class CrosshairFollow : MonoBehaviour
{
    [SerializeField] private Texture2D cursorTextureDefault;
    void Start()
    {
        Vector2 hotspot = new Vector2(cursorTextureDefault.width / 2, cursorTextureDefault.height / 2);
        Cursor.SetCursor(cursorTextureDefault, hotspot, CursorMode.Auto);
    }
}
