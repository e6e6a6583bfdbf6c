/*
 * Runs a charging station as a four-state machine (Idle, InRange, Charging, Cooldown) driven by
 * trigger overlaps, the player's E key and the player's damage event. A player entering the
 * trigger registers with the station and, when the station is idle and the shield is not full,
 * sees the prompt. StartCharging then runs a coroutine that adds shield every frame until the
 * shield is full or the player leaves. Leaving, taking damage while charging, or finishing all
 * lead to a timed cooldown, which ends in InRange or Idle depending on whether a not-full player
 * is still present; every state change fires the matching animator trigger.
 */
using UnityEngine;
using System.Collections; // Required for Coroutines

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Collider2D))]
public class ChargingStation : MonoBehaviour
{
    [Header("Animation Settings")]
    [SerializeField] private string idleTriggerName = "SetIdle";
    [SerializeField] private string inRangeTriggerName = "SetInRange";
    [SerializeField] private string chargingTriggerName = "SetCharging";
    [SerializeField] private string cooldownTriggerName = "SetCooldown";

    [Header("Station Settings")]
    [Tooltip("The amount of shield restored per second.")]
    [SerializeField] private float chargeRate = 10f;
    [Tooltip("The cooldown period in seconds after charging is interrupted.")]
    [SerializeField] private float cooldownDuration = 3f;

    [SerializeField] private GameObject interactionText;

    private Animator animator;
    private StationState currentState;
    private Player playerInRange;

    private Coroutine chargeRoutine;
    private float chargeAccumulator = 0f;

    private void Awake()
    {
        // Forced to a trigger so the player passes through and only the enter and exit callbacks
        // fire.
        GetComponent<Collider2D>().isTrigger = true;
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        SetState(StationState.Idle);
    }

    private void OnEnable()
    {
        Player.OnPlayerDamaged += HandlePlayerDamaged;
    }

    private void OnDisable()
    {
        Player.OnPlayerDamaged -= HandlePlayerDamaged;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only one player is tracked; while one is registered, other overlaps are ignored.
        if (playerInRange == null && other.TryGetComponent<Player>(out var player))
        {
            playerInRange = player;
            playerInRange.EnterChargingZone(this);

            // During Cooldown, or with a full shield, the player is registered but the prompt
            // stays hidden.
            if (currentState == StationState.Idle && !playerInRange.HasMaxShield())
            {
                SetState(StationState.InRange);
                interactionText.SetActive(true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (playerInRange != null && other.gameObject == playerInRange.gameObject)
        {
            if (currentState == StationState.Charging)
            {
                if (chargeRoutine != null)
                {
                    StopCoroutine(chargeRoutine);
                    chargeRoutine = null;
                }

                // The charge coroutine is stopped first so its own tail cannot start a second
                // cooldown.
                StartCoroutine(CooldownRoutine());
            }
            else if (currentState == StationState.InRange)
            {
                SetState(StationState.Idle);
            }

            playerInRange.ExitChargingZone();
            playerInRange = null;
            interactionText.SetActive(false);
        }
    }

    public void StartCharging()
    {
        if (currentState == StationState.InRange && playerInRange != null)
        {
            chargeRoutine = StartCoroutine(ContinuousChargeRoutine());
            interactionText.SetActive(false);
        }
    }
    
    private IEnumerator ContinuousChargeRoutine()
    {
        SetState(StationState.Charging);
        chargeAccumulator = 0f; 

        while (playerInRange != null && !playerInRange.HasMaxShield())
        {
            // Fractional shield builds up across frames: at chargeRate 10 and 60 fps each frame
            // adds about 0.167, so roughly every sixth frame one point is added and the remainder
            // is kept.
            chargeAccumulator += chargeRate * Time.deltaTime;

            if (chargeAccumulator >= 1f)
            {
                int amountToAdd = Mathf.FloorToInt(chargeAccumulator);
                playerInRange.ChargeShield(amountToAdd);
                chargeAccumulator -= amountToAdd;
            }

            yield return null;
        }

        // Reached when the shield is full; the state check keeps a cooldown from starting if the
        // station has already left Charging.
        if (currentState == StationState.Charging)
        {
            StartCoroutine(CooldownRoutine());
        }

        chargeRoutine = null;
    }
    
    private void HandlePlayerDamaged()
    {
        if (playerInRange != null && currentState == StationState.Charging)
        {
            if (chargeRoutine != null)
            {
                StopCoroutine(chargeRoutine);
                chargeRoutine = null;
            }
            StartCoroutine(CooldownRoutine());
        }
        else if (playerInRange != null && currentState == StationState.Idle)
        {
            SetState(StationState.InRange);
            interactionText.SetActive(true);
        }
    }
    
    private IEnumerator CooldownRoutine()
    {
        SetState(StationState.Cooldown);
        // Damage during this wait changes nothing; the outcome is decided only once the wait ends.
        yield return new WaitForSeconds(cooldownDuration);

        if (playerInRange != null && !playerInRange.HasMaxShield())
        {
            SetState(StationState.InRange);
            interactionText.SetActive(true);
        }
        else
        {
            SetState(StationState.Idle);
        }
    }

    private void SetState(StationState newState)
    {
        currentState = newState;
        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        switch (currentState)
        {
            case StationState.Idle:
                animator.SetTrigger(idleTriggerName);
                break;
            case StationState.InRange:
                animator.SetTrigger(inRangeTriggerName);
                break;
            case StationState.Charging:
                animator.SetTrigger(chargingTriggerName);
                break;
            case StationState.Cooldown:
                animator.SetTrigger(cooldownTriggerName);
                break;
        }
    }
}
