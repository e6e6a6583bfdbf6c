/*
 * Shows shield points as name-ordered child images, each set to a full or empty sprite whenever
 * Player raises its shield-changed event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ShieldSegmentController : MonoBehaviour{
    [Header("Segment Sprites")]
    [Tooltip("The sprite to use when a health segment is full.")]
    public Sprite fullSegmentSprite;
    [Tooltip("The sprite to use when a health segment is empty.")]
    public Sprite emptySegmentSprite;

    private List<Image> shieldSegments;

    private void Awake(){
        var images = GetComponentsInChildren<Image>();
        // Leaves out this object's own Image so that only child segments are counted.
        shieldSegments = images.Where(img => img.gameObject != gameObject).OrderBy(img => img.name).ToList();
    }
    
    private void OnEnable(){
        Player.OnShieldChanged += HandleShieldChanged;
    }

    private void OnDisable(){
        Player.OnShieldChanged -= HandleShieldChanged;
    }

    private void HandleShieldChanged(int currentShield, int maxShield){
        UpdateShieldUI(currentShield);
    }

    public void UpdateShieldUI(int currentShield){
        // Negative values show all segments empty. For example, 1 with 4 segments fills only index
        // 0.
        currentShield = Mathf.Max(0, currentShield);
        for (int i = 0; i < shieldSegments.Count; i++){
            if (i < currentShield){
                shieldSegments[i].sprite = fullSegmentSprite;
                continue;
            }
            shieldSegments[i].sprite = emptySegmentSprite;
        }
    }
}
