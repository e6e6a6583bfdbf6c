/*
 * Scrolls a RawImage texture by moving its UV rectangle each frame at a set speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scroller : MonoBehaviour
{
    [SerializeField] private RawImage img;
    [SerializeField] private float scrollSpeed_x, scrollSpeed_y;
    void Update()
    {
        // Speeds are in UV units per second of scaled time, so the scroll stops when the time
        // scale is zero.
        img.uvRect = new 
            Rect(img.uvRect.position + new Vector2(scrollSpeed_x, scrollSpeed_y) * Time.deltaTime, img.uvRect.size);
    }
}
