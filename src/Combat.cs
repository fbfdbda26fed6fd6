/*
 * Runs a networked player's attacks through Mirror. The owning client turns directional input into
 * one of four attack kinds and runs the matching virtual attack locally. It then sends a command,
 * and the server relays it by RPC to the other clients, which replay it. Points, instant damage,
 * status effects and knockback also travel as commands to the server. A cooldown coroutine blocks
 * new attacks for a set time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.InputSystem;

public class Combat : NetworkBehaviour
{
    public float points;
    public float maxPoints = 100;
    public float maxUltPoints = 100;
    public LayerMask playerLayer = 6;
    public bool canAttack = true;
    /// <summary>
    /// Latest direction code set by Direction; it is read when Attack1 fires.
    /// </summary>
    private int dirRep;

    [HideInInspector] public PlayerMovement playerMovement;
    [HideInInspector] public PlayerAnimationHandler animHandler;
    [HideInInspector] public PlayerUI playerUI;
    [HideInInspector] public Rigidbody rb;

    private Controls controls;

    /// <summary>
    /// Created on first use, so OnEnable, OnDisable and OnStartAuthority share one Controls
    /// instance whatever order they run in.
    /// </summary>
    private Controls Controls
    {
        get
        {
            if (controls != null) { return controls; }
            return controls = new Controls();
        }
    }

    public override void OnStartAuthority()
    {
        playerMovement = GetComponent<PlayerMovement>();
        animHandler = GetComponent<PlayerAnimationHandler>();
        rb = GetComponent<Rigidbody>();

        // These handlers are wired only on the client with authority, so only the owner's input
        // starts attacks. The lambda reads the dirRep field at press time, so it picks up the
        // latest direction.
        Controls.Player.Attack1.performed += ctx => Attack1(dirRep);
        Controls.Player.Direction.performed += ctx => Direction(ctx.ReadValue<Vector2>());
        Controls.Player.Direction.canceled += ctx => Direction(new Vector2(0, 0));
    }

    [Client] private void Direction(Vector2 dir) //0-neutral, 1-up, 2-down, 3-left/right
    {
        // Vertical input wins over horizontal. For example, (0.7, 0.7) gives 1 (up) and (-1, 0)
        // gives 3. Cancel sends (0,0), which resets the code to neutral.
        if (dir.x == 0 && dir.y == 0)
        {
            dirRep = 0;
        }
        else if (dir.y > 0)
        {
            dirRep = 1;
        }
        else if (dir.y < 0)
        {
            dirRep = 2;
        }
        else if (dir.x != 0)
        {
            dirRep = 3;
        }
    }

    [ClientRpc] public void RpcUpdatePoints(float newPoints)
    {
        // Adds a change rather than setting a value. For example, 10 points plus
        // RpcUpdatePoints(5) gives 15 on each client. No clamp to maxPoints is applied here.
        points += newPoints;
        Debug.Log(points);
        playerUI.UpdatePointsUI(points);
        Debug.Log("set new points");
    }

    [Client] private void Attack1(int dirRep)
    {
        // Each branch runs the attack locally first, then sends the command. The Rpc versions skip
        // the owner, so it does not play the attack twice.
        if (!canAttack) { return; }

        switch (dirRep)
        {
            case 0: //neutral attack
                AttackStill();
                CmdAttackStill();
                break;

            case 1: //up attack
                AttackUp();
                CmdAttackUp();
                break;

            case 2: //down attack
                AttackDown();
                CmdAttackDown();
                break;

            case 3: //side attack
                AttackSide();
                CmdAttackSide();
                break;
        }
    }

    [Client] public virtual void AttackStill()
    {
    }
    [Client] public virtual void AttackUp()
    {
    }
    [Client] public virtual void AttackDown()
    {
    }
    [Client] public virtual void AttackSide()
    {
    }

    [Client] public void Cooldown(float cd)
    {
        StartCoroutine(EnumCooldown(cd));
    }

    [Client] public IEnumerator EnumCooldown(float cd) //cd yield return waitforseconds
    {
        // Each call runs its own coroutine, so when cooldowns overlap, whichever finishes first
        // turns attacking back on.
        canAttack = false;
        yield return new WaitForSeconds(cd);
        canAttack = true;
    }

    [ClientRpc]
    private void RpcKnockBack(Vector3 dir, float amount)
    {
        // Only the client with authority over this player applies the impulse. VelocityChange
        // ignores mass, so dir (0,1,0) with amount 5 adds 5 units/s upward.
        if (!hasAuthority) { return; }

        rb.AddForce(dir * amount, ForceMode.VelocityChange);
    }

    [ClientRpc] public virtual void RpcAttackStill()
    {
        // Skipped on the owner, because Attack1 already ran it there.
        if (!hasAuthority) { AttackStill(); }
    }

    [ClientRpc] public virtual void RpcAttackUp()
    {
        if (!hasAuthority) { AttackUp(); }
    }

    [ClientRpc] public virtual void RpcAttackDown()
    {
        if (!hasAuthority) { AttackDown(); }
    }

    [ClientRpc] public virtual void RpcAttackSide()
    {
        if (!hasAuthority) { AttackSide(); }
    }

    [Command] public virtual void CmdAttackStill()
    {
        RpcAttackStill();
    }

    [Command] public virtual void CmdAttackUp()
    {
        RpcAttackUp();
    }

    [Command] public virtual void CmdAttackDown()
    {
        RpcAttackDown();
    }

    [Command] public virtual void CmdAttackSide()
    {
        RpcAttackSide();
    }
    [Command] public void CmdUpdatePoints(float newPoints)
    {
        RpcUpdatePoints(newPoints);
    }
    [Command] public void CmdDealInstantDamage(GameObject player, float dmg)
    {
        // Runs on the server and applies damage through the target's IDamageable component.
        player.GetComponent<IDamageable>().TakeDamage(dmg);
    }
    [Command] public void CmdSetStatusEffect(GameObject player, StatusEffect effect, float dur)
    {
        player.GetComponent<IDamageable>().StatusEffect(effect, dur);
    }

    /// <summary>
    /// Called on the target's Combat by CmdKnockback, so the RPC is sent from the target object and
    /// its owner moves it.
    /// </summary>
    [Server] public void KnockBack(Vector3 dir, float amount)
    {
        RpcKnockBack(dir, amount);
    }
    /// <summary>
    /// The parameter order differs from KnockBack: strength comes before direction here.
    /// </summary>
    [Command] public void CmdKnockback(GameObject player, float knockupStrenght, Vector3 dir)
    {
        player.GetComponent<Combat>().KnockBack(dir, knockupStrenght);
    }

    /// <summary>
    /// Runs only on clients, and turns the input actions on and off with the component.
    /// </summary>
    [ClientCallback] private void OnEnable()
    {
        Controls.Enable();
    }

    [ClientCallback] private void OnDisable()
    {
        Controls.Disable();
    }
}
