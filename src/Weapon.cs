using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Handles weapon rotation, pointing, and shooting mechanics.
/// </summary>
public class Weapon : MonoBehaviour
{
    [Header("Configuration")]
    [SerializeField] private string bulletPrefabKey = "PlayerBullet";
    [SerializeField] private string shootSfxKey = "ShootLaser";
    public Player player;
    
    [SerializeField] private float offset = 1.5f;
    public GameObject firePoint;
    public Transform centerPoint;
    [SerializeField] private float angleOffset;
    public event System.Action<int, int> OnAmmoChanged;  // Current ammo, Max ammo
    public event System.Action<float> OnReloadStart;  // Total reload duration
    public event System.Action<float> OnReloadProgress;  // 0 to 1 representing reload completion
    
    [Header("Weapon Stats")]
    [Tooltip("Shots per second")]
    [SerializeField] private float fireRate = 10f;
    private bool isGamePaused;
    [Tooltip("Maximum bullets in a magazine")]
    [SerializeField] private int maxAmmo = 30;
    [Tooltip("Time in seconds to reload")]
    [SerializeField] private float reloadTime = 1.5f;
    
    private PlayerBullet _bulletPrefabComponent;
    private int currentAmmo;
    private float nextFireTime;
    private bool isReloading;
    
    private void OnEnable()
    {
        // Ensure reloading state is cleared when returning from a pause menu
        isReloading = false;
        // Subscribe to the level UI's event so we know when the game is paused.
        LevelUIScreenController.OnPauseStateChanged += HandlePauseStateChanged;
    }

    private void OnDisable()
    {
        // Unsubscribe to prevent bugs.
        LevelUIScreenController.OnPauseStateChanged -= HandlePauseStateChanged;
    }

    private void Start()
    {
        // Initialize ammo
        currentAmmo = maxAmmo;
        OnAmmoChanged?.Invoke(currentAmmo, maxAmmo);
        
        
        
        GameObject prefab = ResourceManager.Instance.GetBulletPrefab(bulletPrefabKey);
        if (prefab != null)
        {
            // Cache the "PlayerBullet" component for efficiency instead of fetching it every time.
            _bulletPrefabComponent = prefab.GetComponent<PlayerBullet>();
        }
    }

    private void Update()
    {
        // If the game is paused or dependencies are missing, do nothing.
        if (isGamePaused || centerPoint == null || isReloading) return;
        
        HandleRotationAndPositioning();
        
        // -- RELOAD INPUT -- 
        if (Input.GetKeyDown(KeyCode.R) && currentAmmo < maxAmmo)
        {
            StartCoroutine(Reload());
            return; // Don't allow shooting while initiating reload
        }

        // --- SHOOTING LOGIC ---
        if (Input.GetKey(KeyCode.Mouse0))
        {
            if (currentAmmo > 0 && Time.time >= nextFireTime && _bulletPrefabComponent != null)
            {
                // Set the time for the next allowed shot.
                nextFireTime = Time.time + 1f / fireRate;
                Shoot();
            }
            // If ammo is empty and user tries to shoot, reload
            else if (currentAmmo <= 0)
            {
                // Auto reload when out of ammo
                StartCoroutine(Reload());
            }
        }
    }
    
    private IEnumerator Reload()
    {
        isReloading = true;
        Debug.Log("Reloading...");
    
        // Start the reload countdown visual
        OnReloadStart?.Invoke(reloadTime);
    
        // Update progress over time
        float progress = 0f;
        float timer = 0f;
    
        while (timer < reloadTime)
        {
            progress = timer / reloadTime;
            OnReloadProgress?.Invoke(progress);
            timer += Time.deltaTime;
            yield return null;
        }
    
        // Ensure we're at 100% when finished
        OnReloadProgress?.Invoke(1f);
    
        // Reload complete
        currentAmmo = maxAmmo;
        isReloading = false;
        Debug.Log("Reload complete.");
    
        // Fire final ammo update event
        OnAmmoChanged?.Invoke(currentAmmo, maxAmmo);
    }

    private void Shoot()
    {
        
        // --- AMMO MANAGEMENT ---
        currentAmmo--;
        // Fire the event to notify the UI that ammo has changed
        OnAmmoChanged?.Invoke(currentAmmo, maxAmmo);
        
        // Calculate initial velocity to make the bullet fly forward.
        Vector2 initialVelocity = firePoint.transform.right * _bulletPrefabComponent.speed;

        BulletManager.RequestBullet(
            _bulletPrefabComponent.gameObject, 
            firePoint.transform.position, 
            firePoint.transform.rotation,
            initialVelocity
        );
        AudioManager.PlaySFX(shootSfxKey, firePoint.transform.position);
    }
    
    // For the UI to get the ammo value
    public int GetCurrentAmmo()
    {
        return currentAmmo;
    }

    public int GetMaxAmmo()
    {
        return maxAmmo;
    }
    
    /// <summary>
    /// Calculates the angle between the weapon's center and the mouse position, then rotates the weapon towards the mouse.
    /// </summary>
    private void HandleRotationAndPositioning()
    {
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 direction = (mousePos - (Vector2)centerPoint.position).normalized;

        // By using Atan2, we compute the angle in the full range (-180,180]
        //-Atan2 gives us the angle in radians between the positive X-axis and the point (direction.x, direction.y). 
        //-Then, we convert the radian value to degrees.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + angleOffset;
        
        // Apply position and rotation in a single operation for better performance.
        transform.SetPositionAndRotation((Vector2)centerPoint.position + direction * offset, Quaternion.Euler(0, 0, angle));
        
        // Check if the "leading edge" of the weapon is pointed to the left (over 90 degrees or under -90 degrees).
        // If so, flip its scale to (1, -1, 1).
        // Otherwise, ensure its scale is normal (1, 1, 1).
        transform.localScale = transform.rotation.eulerAngles.z is > 90 and < 270
            ? new Vector3(1,-1, 1)
            : new Vector3(1, 1, 1); 
    }
    
    private void HandlePauseStateChanged(bool isPaused)
    {
        // Simply update the state flag when the event is received.
        isGamePaused = isPaused;
    }
    
}
