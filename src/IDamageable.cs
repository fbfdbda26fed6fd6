using UnityEngine;

public interface IDamageable
{
    public abstract void TakeDamage(float dmg);
    
    public abstract void StatusEffect(StatusEffect effect, float duration);
}

public enum StatusEffect { Stun, Hurt, Knocked };
