/*
 * Keeps a player's health on the server and passes hits and status effects on to clients. The
 * server-side IDamageable calls lower the synced health and broadcast the new value. Each client
 * hands that value to the PlayerUI linked to this player. Status effects are broadcast too, but
 * only the owning client acts on them. Each effect locks movement at priority 1 for its duration
 * in a coroutine, then frees it and clears the knocked-down flag. The movement and animation
 * references are filled only on the owning client, while playerUI is assigned by PlayerUI when it
 * starts.
 */
using Mirror;
using UnityEngine;
using System.Collections;
using UnityEngine.InputSystem;

public class DamageHandler : NetworkBehaviour, IDamageable
{
    public float maxHealth;
    [SyncVar][SerializeField] float currentHealth;
    
    int dirRep;

    //HARD REFERENCES
    [HideInInspector] public PlayerMovement playerMovement;
    [HideInInspector] public PlayerAnimationHandler animHandler;
    [HideInInspector] public PlayerUI playerUI;

    private Controls controls;
    private Controls Controls //private getter for controls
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
    }

    /// <summary>
    /// Runs on every client, so each client's health bar for this player is updated; playerUI must
    /// already be set by PlayerUI.Start.
    /// </summary>
    [ClientRpc]
    private void RpcTakeDamage(float health)
    {
        playerUI.UpdateHealthUI(health);
    }

    public bool canAttack = true;

    //STATUS EFFECT RPC
    [ClientRpc]
    private void RpcStatusEffect(StatusEffect effect, float duration)
    {
        // Only the owner runs effects, because playerMovement and animHandler are fetched only in
        // OnStartAuthority.
        if (!hasAuthority) { return; }
        switch (effect)
        {
            case StatusEffect.Stun:
                Stunned(duration);
                break;
            case StatusEffect.Knocked:
                Knocked(duration);
                break;
            case StatusEffect.Hurt:
                Hurt(duration);
                break;
            default:
                break;
        }
    }

    //COROUTINES

    [Client]
    public void Stunned(float value)
    {
        StartCoroutine(HurtDuration(value));
    }

    [Client]
    public void Knocked(float value)
    {
        StartCoroutine(HurtDuration(value));

        if (hasAuthority)
        {
            animHandler.KnockedDown(true);
        }
    }

    [Client]
    public void Hurt(float value)
    {
        StartCoroutine(HurtDuration(value));

        if (hasAuthority)
        {
            animHandler.TakeDamage();
        }
    }

    /// <summary>
    /// Locks at priority 1, below the dash's 2. If a dash is running, both this lock and this
    /// release are ignored, and the dash's own release restores movement.
    /// </summary>
    IEnumerator HurtDuration(float duration)
    {
        playerMovement.CanMove(false, 1, false);
        yield return new WaitForSeconds(duration);
        playerMovement.CanMove(true, 1, false);

        // This runs after every effect type, so stun and hurt also reset the knocked-down flag.
        animHandler.KnockedDown(false);
    }

    //Server knows who to send rpc to
    [Server]
    void IDamageable.TakeDamage(float dmg)
    {
        // A hit of 10 on 100 health sends 90 to the clients.
        currentHealth = currentHealth - dmg;
        RpcTakeDamage(currentHealth);
        Debug.Log("damage handler recieved damage request");
    }

    [Server]
    void IDamageable.StatusEffect(StatusEffect effect, float duration)
    {
        RpcStatusEffect(effect, duration);
    }
}
