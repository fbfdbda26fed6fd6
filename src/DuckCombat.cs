/*
 * Implements the duck character's attacks on top of Combat. Start links PlayerMelee and the still
 * hitbox back to this component, so hits the AttackBox reports flow through PlayerMelee into
 * Combat's commands. The still and side attacks run only on the owning client: each plays an
 * animation, opens a hitbox for a fixed window and starts a cooldown. The side attack also dashes
 * toward the player's facing. The up and down attacks do nothing.
 */
using Mirror;
using UnityEngine;

public class DuckCombat : Combat
{
    [Header("Still Attack")]
    [SerializeField] private float stillDamage = 10;
    [SerializeField] private float stillCooldown = 1;
    [SerializeField] private float stillEffectDuration = 0.5f;
    [SerializeField] private float knockupStrenght = 0.5f;
    [SerializeField] private float stunDuration = 1f;
    [SerializeField] private AttackBox stillCollider;

    [Header("Side Attack")]
    [SerializeField] private float sideDamage = 10;
    [SerializeField] private float sideCooldown = 1;
    [SerializeField] private float dashSpeed = 43;
    [SerializeField] private float dashTime = 0.2f;
    [SerializeField] private float knockedDownDuration = 1f;
    [SerializeField] private AttackBox sideCollider;

    //Scripts
    private PlayerDash dash;
    private PlayerMelee melee;

    private void Start()
    {
        dash = GetComponent<PlayerDash>();

        melee = GetComponent<PlayerMelee>();
        melee.combat = this;

        stillCollider.combat = this;
    }

    public override void AttackStill()
    {
        if (!hasAuthority) { return; }

        //Animation
        animHandler.AttackStill();
        //Cooldown
        Cooldown(stillCooldown);

        // The hitbox is open for 0.2 seconds, and hits apply Hurt for stunDuration with
        // knockupStrenght pushing along Vector3.up.
        melee.Melee(0.2f, stillDamage, knockupStrenght, Vector3.up, StatusEffect.Hurt, stunDuration, stillCollider, playerLayer);
    }

    public override void AttackUp()
    {
    }

    public override void AttackDown()
    {
    }

    public override void AttackSide()
    {
        if (!hasAuthority) { return; } //only if owner

        //Animation
        animHandler.AttackSide();
        // transform.right follows the Y rotation that PlayerMovement sets, so a left-facing player
        // dashes left. At 43 speed for 0.2 seconds the dash covers about 8.6 units.
        dash.instantiateDash(transform.right, dashSpeed, dashTime);
        // The hitbox window equals dashTime, so it closes when the dash ends; hits knock back by 1
        // along Vector3.back and apply Knocked.
        melee.Melee(dashTime, sideDamage, 1, Vector3.back, StatusEffect.Knocked, knockedDownDuration, sideCollider, playerLayer);
        Cooldown(sideCooldown);
    }
}
