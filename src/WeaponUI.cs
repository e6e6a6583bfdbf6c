/*
 * Shows the tagged weapon's ammo as current/max text and its reload progress as a radial fill.
 * Each time this object is enabled it finds the weapon, subscribes to its ammo and reload events,
 * and draws the current ammo at once. When disabled it drops those subscriptions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponUI : MonoBehaviour
{
    [Header("UI Components")]
    [SerializeField] private TextMeshProUGUI ammoText;
    [SerializeField] private Image reloadCircle; // La imagen radial

    private Weapon currentWeapon; // Reference to the player's active weapon

    void Awake()
    {
        // Asegurarse de que la imagen radial está configurada correctamente
        if (reloadCircle.type != Image.Type.Filled || reloadCircle.fillMethod != Image.FillMethod.Radial360)
        {
            Debug.LogWarning("WeaponUI: Reload Circle Image is not set to Type=Filled and Method=Radial360. The reload indicator will not work correctly.");
        }
        reloadCircle.fillAmount = 0f; // Initialize empty
    }

    void OnEnable()
    {
        // The weapon is looked up again on every enable, so the first object tagged Weapon at that
        // moment is the one displayed.
        GameObject weaponObject = GameObject.FindGameObjectWithTag("Weapon");

        if (weaponObject != null)
        {
            currentWeapon = weaponObject.GetComponent<Weapon>();
            if (currentWeapon != null)
            {
                currentWeapon.OnAmmoChanged += HandleAmmoChanged;
                currentWeapon.OnReloadStart += HandleReloadStart;
                currentWeapon.OnReloadProgress += HandleReloadProgress;
                // Draws the ammo straight away, so the text is correct before the weapon first
                // raises its event.
                HandleAmmoChanged(currentWeapon.GetCurrentAmmo(), currentWeapon.GetMaxAmmo());
            }
        }
        else
        {
            Debug.LogError("WeaponUI: No GameObject with the tag 'Weapon' was found in the scene.");
        }
    }

    void OnDisable()
    {
        // Skips unsubscribing when no weapon was found during enable.
        if (currentWeapon != null)
        {
            currentWeapon.OnAmmoChanged -= HandleAmmoChanged;
            currentWeapon.OnReloadStart -= HandleReloadStart;
            currentWeapon.OnReloadProgress -= HandleReloadProgress;
        }
    }

    private void HandleAmmoChanged(int currentAmmo, int maxAmmo)
    {
        ammoText.text = $"{currentAmmo}/{maxAmmo}";
        // Every ammo change clears the circle, which also hides it once a reload refills the ammo.
        reloadCircle.fillAmount = 0f; // Reiniciar cuando cambie la munición (se recargó)
    }

    private void HandleReloadStart(float reloadDuration)
    {
        reloadCircle.fillAmount = 0f; // Asegurar que empiece vacía
    }

    private void HandleReloadProgress(float progress)
    {
        // Unity's Image clamps fillAmount to the range 0 to 1, so progress outside that range
        // shows as empty or full.
        reloadCircle.fillAmount = progress; // Actualizar el indicador circular
    }
}
