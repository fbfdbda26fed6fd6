/*
 * Keeps the set of colliders tagged "Player" that are currently inside this trigger, and passes
 * each one that enters to the assigned PlayerMelee.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackBox : MonoBehaviour
{
    public Combat combat;
    public PlayerMelee melee;
    private HashSet<Collider> colliders = new HashSet<Collider>();

    public HashSet<Collider> GetColliders()
    {
        return colliders;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag != "Player") { return; }
        colliders.Add(other);
        melee.NewColliderDetected(other);
    }

    private void OnTriggerExit(Collider other)
    {
        colliders.Remove(other);
    }
}
