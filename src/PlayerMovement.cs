/*
 * Drives the player's Rigidbody2D from Input System callbacks: Move stores the input vector,
 * FixedUpdate turns it into velocity, and Update feeds the animator a moving flag and a four-way
 * facing direction. Dodge starts a timed dash when PlayerDodgeCharge allows it, locking direction
 * and multiplying speed for dodgeDuration seconds, and raises onDodge so the charge component
 * subtracts its cost. The pause event from LevelUIScreenController stops animator updates, zeroes
 * velocity and blocks new dodges.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;
using System;

public class PlayerMovement : MonoBehaviour
{
    [Header("Movement Settings")]
    [SerializeField][Range(0f, 10f)] private float baseSpeed = 5f;

    [Header("Dodge Settings")]
    [SerializeField][Range(0f, 5f)] private float dodgeMulti = 4f;
    [SerializeField][Range(0f, 1f)] private float dodgeDuration = 0.2f; // Time in seconds the dodge lasts.

    private float moveSpeed;
    private bool isDodging;
    private bool isGamePaused;
    private Rigidbody2D rb;
    private Animator animator;
    private PlayerDodgeCharge dodgeCharge;

    private Vector2 moveInput;
    /// <summary>
    /// Cardinal facing kept after input stops; it starts as down, so a dodge with no input heads
    /// down.
    /// </summary>
    private Vector2 lastMovementDirection;
    private Vector2 dodgeDirection; // Stores the direction of the current dodge

    public event Action onDodge;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        dodgeCharge = GetComponent<PlayerDodgeCharge>();
    }

    private void OnEnable()
    {
        LevelUIScreenController.OnPauseStateChanged += HandlePauseStateChanged;
    }

    private void OnDisable()
    {
        LevelUIScreenController.OnPauseStateChanged -= HandlePauseStateChanged;
    }

    private void Start()
    {
        moveSpeed = baseSpeed;
        lastMovementDirection = new Vector2(0f, -1f);
    }

    private void Update()
    {
        if (isGamePaused)
            return;

        UpdateAnimator();
    }

    private void FixedUpdate()
    {
        if (isGamePaused)
        {
            // Zeroed every physics step while paused, so the body stays still even though
            // moveInput is kept.
            rb.linearVelocity = Vector2.zero;
            return;
        }

        // If dodging, continue in the locked dodge direction.
        if (isDodging)
        {
            rb.linearVelocity = dodgeDirection * moveSpeed;
        }
        // Otherwise, move based on player input.
        else
        {
            // Normalizing keeps diagonal speed equal to straight speed: input (1,1) becomes about
            // (0.71,0.71), giving speed 5 rather than about 7.07 at baseSpeed 5.
            rb.linearVelocity = moveInput.normalized * moveSpeed;
        }
    }

    public void Move(InputAction.CallbackContext context)
    {
        moveInput = context.ReadValue<Vector2>();
    }

    public void Dodge(InputAction.CallbackContext context)
    {
        if (isGamePaused) return;

        // Only the started phase triggers, so one press gives one dodge even though performed and
        // canceled callbacks also arrive.
        if (context.started)
        {
            // Check if the dodge charge component exists and if we are allowed to dodge.
            if (dodgeCharge != null && dodgeCharge.canDodge)
            {
                StartCoroutine(PerformDodge());
            }
        }
    }

    private void HandlePauseStateChanged(bool isPaused)
    {
        this.isGamePaused = isPaused;
    }

    private IEnumerator PerformDodge()
    {
        // Set the active dodge state
        isDodging = true;
        // With the defaults 5 and 4, the dash runs at 20 units per second for 0.2 seconds, about 4
        // units of travel.
        moveSpeed = baseSpeed * dodgeMulti;

        // Determine and lock the dodge direction for the duration of the dash.
        dodgeDirection = moveInput.sqrMagnitude > 0.1f ? moveInput.normalized : lastMovementDirection;

        onDodge?.Invoke();

        // Wait for the duration of the dash.
        yield return new WaitForSeconds(dodgeDuration);

        // End the dodge and restore the original movement state.
        isDodging = false;
        moveSpeed = baseSpeed;
    }

    private void UpdateAnimator()
    {
        bool isCurrentlyMoving = moveInput.sqrMagnitude > 0.1f;
        animator.SetBool("Moving", isCurrentlyMoving);

        if (isCurrentlyMoving)
        {
            // Ties go to vertical: input (0.7,0.7) faces up.
            if (Mathf.Abs(moveInput.x) > Mathf.Abs(moveInput.y))
            {
                lastMovementDirection = new Vector2(Mathf.Sign(moveInput.x), 0);
            }
            else
            {
                lastMovementDirection = new Vector2(0, Mathf.Sign(moveInput.y));
            }
        }

        animator.SetFloat("x", lastMovementDirection.x);
        animator.SetFloat("y", lastMovementDirection.y);
    }
}
