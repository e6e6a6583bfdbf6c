/*
 * Tracks a fractional dodge charge that regenerates up to maxDodgeCharge and is spent when
 * PlayerMovement raises onDodge. Update refills it, sets canDodge, which PlayerMovement checks
 * before dashing, and broadcasts the whole-number part through OnDodgeChargeChanged only when that
 * part changes. Pausing stops both regeneration and the canDodge update.
 */
using UnityEngine;
using System;

public class PlayerDodgeCharge : MonoBehaviour
{
    [Header("Dodge Charge Settings")]
    public float maxDodgeCharge = 2f;
    public float regenRate = 1f;      // Charges per second
    public float dodgeCost = 1f;      // Cost per dash

    [Header("Component References")]
    private PlayerMovement movement;

    private float currentDodgeCharge;
    public bool canDodge { get; private set; }
    private bool isGamePaused;
    private int lastChargeForEvent; // Used to track changes for the UI event.

    // static event that broadcasts the new dodge charge amount (as a whole number).
    public static event Action<int> OnDodgeChargeChanged;

    private void Awake()
    {
        // A PlayerMovement must be on the same object, since OnEnable subscribes to its onDodge
        // right after this.
        movement = GetComponent<PlayerMovement>();
    }

    private void OnEnable()
    {
        movement.onDodge += DodgeDrain;
        LevelUIScreenController.OnPauseStateChanged += HandlePauseStateChanged;
    }

    private void OnDisable()
    {
        movement.onDodge -= DodgeDrain;
        LevelUIScreenController.OnPauseStateChanged -= HandlePauseStateChanged;
    }

    private void Start()
    {
        currentDodgeCharge = maxDodgeCharge;
        // Truncation, not rounding: a charge of 1.9 reports 1.
        lastChargeForEvent = (int)currentDodgeCharge;
        OnDodgeChargeChanged?.Invoke(lastChargeForEvent);
    }

    private void Update()
    {
        if (isGamePaused) return;

        if (currentDodgeCharge < maxDodgeCharge)
        {
            // With regenRate 1 and dodgeCost 1, one spent charge comes back after one second; Min
            // keeps it from passing the cap.
            currentDodgeCharge += regenRate * Time.deltaTime;
            currentDodgeCharge = Mathf.Min(currentDodgeCharge, maxDodgeCharge);
        }

        // Update the outward-facing boolean.
        canDodge = currentDodgeCharge >= dodgeCost;

        // Check if the UI-relevant value has changed and broadcast the event if it has.
        if ((int)currentDodgeCharge != lastChargeForEvent)
        {
            // A charge moving from 0.98 to 1.01 changes the whole part from 0 to 1 and fires the
            // event once.
            lastChargeForEvent = (int)currentDodgeCharge;
            OnDodgeChargeChanged?.Invoke(lastChargeForEvent);
        }
    }

    private void HandlePauseStateChanged(bool isPaused)
    {
        this.isGamePaused = isPaused;
    }

    /// <summary>
    /// A simple event listener that responds when the dodge actually happens.
    /// </summary>
    private void DodgeDrain()
    {
        // We only need to drain if we actually have enough charge.
        if (currentDodgeCharge >= dodgeCost)
        {
            // canDodge keeps its old value until the next Update recomputes it from the reduced
            // charge.
            currentDodgeCharge -= dodgeCost;

            // Check if the UI-relevant value has changed and broadcast the event if it has.
            if ((int)currentDodgeCharge != lastChargeForEvent)
            {
                lastChargeForEvent = (int)currentDodgeCharge;
                OnDodgeChargeChanged?.Invoke(lastChargeForEvent);
            }
        }
    }
}
