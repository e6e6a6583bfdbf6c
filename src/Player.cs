/*
 * Holds the player's shield, which starts full, drops on damage and is refilled by a charging
 * station, and broadcasts every change through static events. A ChargingStation registers itself
 * through EnterChargingZone and clears itself through ExitChargingZone; while one is registered,
 * pressing E asks it to start charging. Damage raises OnPlayerDamaged before the shield is
 * reduced, so a station can react; a shield at or below zero is clamped to zero, death is
 * announced and the object is deactivated.
 */
using UnityEngine;
using System;

public class Player : MonoBehaviour, IDamageable
{
    public static Player Instance { get; private set; }
    public static event Action onPlayerDeath;
    public static event Action<int, int> OnShieldChanged;
    public static event Action OnPlayerDamaged;

    [SerializeField] private string playerHitKey = "PlayerHit"; // Play player hit sound

    private int currentShield;

    private ChargingStation currentChargingStation;

    [SerializeField]public int maxShield = 50;

    private void Awake()
    {
    }

    private void OnDestroy()
    {

    }

    private void Start()
    {
        currentShield = maxShield;
        OnShieldChanged?.Invoke(currentShield, maxShield);

    }
    void Update()
    {
        if (currentChargingStation != null)
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                currentChargingStation.StartCharging();
            }
        }
    }
    #region Shield
    public bool HasMaxShield()
    {
        return currentShield >= maxShield;
    }
    public void ChargeShield(int amount)
    {
        if (HasMaxShield())
        {
            return;
        }

        // Clamped to maxShield: with 45 of 50 and amount 8, the result is 50.
        currentShield = Mathf.Min(maxShield, currentShield + amount);
        OnShieldChanged?.Invoke(currentShield, maxShield);
    }
    #endregion
    #region Take Damage
    public void TakeDamage(int damage)
    {

        OnPlayerDamaged?.Invoke();

        currentShield -= damage;

        if (currentShield <= 0)
        {
            currentShield = 0;
            onPlayerDeath?.Invoke();

            gameObject.SetActive(false);
        }
        else
        {
            AudioManager.PlaySFX(playerHitKey, gameObject.transform.position);
        }
        OnShieldChanged?.Invoke(currentShield, maxShield);
    }
    #endregion
    public void EnterChargingZone(ChargingStation station)
    {
        currentChargingStation = station;
    }

    public void ExitChargingZone()
    {
        currentChargingStation = null;
    }

    public Transform GetTransform()
    {
        return transform;
    }
}
