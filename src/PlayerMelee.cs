/*
 * Runs a timed hitbox for one attack and turns each collider it reports into damage commands.
 * Melee stores the attack's values, points the AttackBox back here, enables it and schedules its
 * disabling. The AttackBox calls NewColliderDetected. DealDamage then sends damage, status effect,
 * knockback and points through the Combat reference that the character's combat script assigns.
 * The fields hold only the latest attack's values.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMelee : MonoBehaviour
{
    AttackBox attackBox;
    [HideInInspector] public Combat combat;// hard reference cuz damagedealing etc

    float damage;
    float knockback;
    Vector3 direction;
    StatusEffect effect;
    float effectDuration;

    HashSet<Collider> colliders = new HashSet<Collider>();

    public void Melee(float duration, float dmg, float knb, Vector3 dir, StatusEffect efct, float dur, AttackBox newAttackBox, LayerMask layer)
    {
        //get data
        attackBox = newAttackBox;
        attackBox.melee = this;

        knockback = knb;
        direction = dir;
        effect = efct;
        effectDuration = dur;

        attackBox.gameObject.SetActive(true);

        damage = dmg;

        // The coroutine reads attackBox when it finishes, so it disables the box from the most
        // recent Melee call.
        StartCoroutine(MeleeDuration(duration));
    }

    IEnumerator MeleeDuration(float Duration)
    {
        yield return new WaitForSeconds(Duration);

        attackBox.gameObject.SetActive(false);
    }

    public void NewColliderDetected(Collider collider)
    {
        DealDamage(collider.gameObject);
    }

    private void DealDamage(GameObject player)
    {
        combat.CmdDealInstantDamage(player, damage);
        combat.CmdSetStatusEffect(player, effect, effectDuration);
        combat.CmdKnockback(player, knockback, direction);

        // Points rise by the damage amount once for each collider reported.
        combat.CmdUpdatePoints(damage);
    }
}
