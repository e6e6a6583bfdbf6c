/*
 * Replaces the base chasing with a spin dash. Once the target is within spinStartDistance, agent
 * speed is multiplied and the spin animation starts; beyond that distance the original speed
 * returns and the spin stops. The isSpinning flag makes each switch happen once per crossing, and
 * originalSpeed is captured in Start after the base setup.
 */
using UnityEngine;

public class SlimeMovement : EnemyMovement
{
    [Header("Slime Movement Settings")]
    [Tooltip("The speed multiplier of the speed at which the slime moves while spinning towards the player.")]
    public float moveSpeed = 1.5f;
    [Tooltip("The distance at which the slime will start spinning towards the player.")]
    public float spinStartDistance = 5f;
    
    private bool isSpinning;
    private float originalSpeed;

    protected override void Start()
    {
        base.Start();
        // This must follow base.Start, which assigns agent.
        originalSpeed = agent.speed;
    }

    protected override void HandleChasing()
    {
        // The base Update calls this only when there is a target, so this branch matters only for
        // other callers.
        if (target == null)
        {
            if (isSpinning)
            {
                isSpinning = false;
                agent.speed = originalSpeed;
                animator.SetTrigger("StopSpin");
                animator.SetBool("Spinning", false);
                agent.ResetPath();
            }
            return;
        }
        
        if(animator.GetBool("Sleeping"))
        {
            animator.SetBool("Sleeping", false);
        }
        
        float distanceToTarget = Vector2.Distance(transform.position, target.transform.position);

        // Example: with agent speed 2.5 and moveSpeed 1.5, the spin speed is 3.75. The isSpinning
        // check applies the multiplier once per entry instead of compounding it every frame.
        if (distanceToTarget <= spinStartDistance && !isSpinning)
        {
            isSpinning = true;
            agent.speed *= moveSpeed;
            animator.SetTrigger("StartSpin");
            animator.SetBool("Spinning", true);
        } 
        else if (distanceToTarget > spinStartDistance && isSpinning)
        {
            isSpinning = false;
            agent.speed = originalSpeed;
            animator.SetTrigger("StopSpin");
            animator.SetBool("Spinning", false);
            agent.ResetPath();
        }
    
        // The destination is refreshed every frame in both modes, so the path follows a moving
        // target.
        agent.SetDestination(target.transform.position);
    }
}
