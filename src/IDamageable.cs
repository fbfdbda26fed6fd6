/*
 * Contract for things that take damage and timed status effects.
 */
using UnityEngine;

public interface IDamageable
{
    void TakeDamage(float dmg);
    
    void StatusEffect(StatusEffect effect, float duration);
}

public enum StatusEffect { Stun, Hurt, Knocked };
