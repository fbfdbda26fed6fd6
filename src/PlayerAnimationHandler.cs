/*
 * Maps gameplay events to Animator parameters. Most calls set the local Animator directly.
 * TakeDamage instead goes through the NetworkAnimator, so its trigger also reaches other clients.
 * The Animator is assigned in the inspector, and Awake only logs an error when it is missing.
 */
using Mirror;
using UnityEngine;

public class PlayerAnimationHandler : NetworkBehaviour
{
    [SerializeField] private Animator animator;
    NetworkAnimator netAnimator;

    private void Awake()
    {
        netAnimator = GetComponent<NetworkAnimator>();

        if (animator == null)
        {
            Debug.LogError("No animator here mate");
        }
    }

    public void Run(bool value)
    {
       animator.SetBool("Run", value);
    }

    public void IsGrounded(bool value)
    {
        animator.SetBool("Grounded", value);
    }

    public void Jump(int num)
    {
        animator.SetTrigger("Jump");
        // Receives 1 after a ground jump, and the remaining air jumps (0) after a double jump.
        animator.SetInteger("DoubleJumps", num);
    }

    public void TakeDamage()
    {
        netAnimator.SetTrigger("TakeDamage");
    }

    public void KnockedDown(bool value)
    {
        animator.SetBool("KnockedDown", value);
    }

    public void AttackStill()
    {
        animator.SetTrigger("AttackStill");
    }

    public void AttackSide()
    {
        animator.SetTrigger("AttackSide");
    }
}
