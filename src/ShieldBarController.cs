/*
 * Shows the player's shield as a radial or bar fill with a current/max label, and updates both
 * whenever Player raises its shield-changed event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShieldBarController : MonoBehaviour{
    [Header("UI References")]
    [Tooltip("The Image component that will be used as the fill for the shield bar.")]
    [SerializeField] private Image shieldBarFill;
    [Tooltip("Optional: The background of the shield bar. Can be used to hide the bar when the player is at full health, for instance.")]
    [SerializeField] private Image shieldBarBackground;
    [SerializeField] private TextMeshProUGUI shieldText;
    
    private void OnEnable(){
        Player.OnShieldChanged += UpdateShieldBar;
    }
    
    private void OnDisable(){
        Player.OnShieldChanged -= UpdateShieldBar;
    }

    private void UpdateShieldBar(int currentShield, int maxShield){
        if (shieldBarFill != null){
            // Casting to float stops integer division; for example, 3 of 4 gives 0.75 rather than
            // 0.
            shieldBarFill.fillAmount = (float)currentShield / maxShield;
            shieldText.text = $"{currentShield}/{maxShield}";
        }
    }
}
