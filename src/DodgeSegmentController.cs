/*
 * Draws the player's dodge charges as a row of child images, each switched between a full and an
 * empty sprite whenever PlayerDodgeCharge raises its charge-changed event. The segment list is
 * built in Awake, before OnEnable subscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class DodgeSegmentController : MonoBehaviour{
    [Header("Segment Sprites")]
    [Tooltip("The sprite to use when a health segment is full.")]
    public Sprite fullSegmentSprite;
    [Tooltip("The sprite to use when a health segment is empty.")]
    public Sprite emptySegmentSprite;

    private List<Image> chargeSegments;

    private void Awake(){
        var images = GetComponentsInChildren<Image>();
        // Leaves out this object's own Image and sorts the rest by name as strings, so segment
        // order follows child names rather than hierarchy order.
        chargeSegments = images.Where(img => img.gameObject != gameObject).OrderBy(img => img.name).ToList();
    }

    private void OnEnable(){
        PlayerDodgeCharge.OnDodgeChargeChanged += UpdateDodgeUI;
    }

    private void OnDisable(){
        PlayerDodgeCharge.OnDodgeChargeChanged -= UpdateDodgeUI;
    }
    public void UpdateDodgeUI(int currentCharge){
        // Negative counts are clamped so every segment shows empty. Example: charge 2 with 3
        // segments fills indices 0 and 1 and empties index 2.
        currentCharge = Mathf.Max(0, currentCharge);
        for (int i = 0; i < chargeSegments.Count; i++){
            if (i < currentCharge){
                chargeSegments[i].sprite = fullSegmentSprite;
                continue;
            }
            chargeSegments[i].sprite = emptySegmentSprite;
        }
    }
}
