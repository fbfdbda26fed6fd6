/*
 * Moves the player sideways at a fixed speed for a set time. During the dash gravity is off and
 * normal movement is locked at priority 2. Each frame the Dash coroutine shifts only the x
 * position. At the end it cancels the leftover velocity, restores gravity and releases the lock.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDash : MonoBehaviour
{
    private PlayerMovement playerMovement;
    private Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        playerMovement = GetComponent<PlayerMovement>();
    }

    public void instantiateDash(Vector3 direction, float dashSpeed, float dashTime)
    {
        StartCoroutine(Dash(direction, dashSpeed, dashTime, false));
    }

    private IEnumerator Dash(Vector3 targetVector, float speed, float time, bool useGravity)
    {
        // Priority 2 outranks the priority-1 status-effect locks, so a stun can neither take
        // control nor give it back mid-dash.
        playerMovement.CanMove(false, 2, false);
        rb.useGravity = useGravity;
        float startTime = Time.time;

        while (Time.time < startTime + time)
        {
            // At speed 43 and a 0.016 second frame, the player moves about 0.69 units along x per
            // frame.
            rb.MovePosition(new Vector3(transform.position.x + targetVector.x * speed * Time.deltaTime, transform.position.y, transform.position.z));

            yield return null; // wait for the next frame
        }
        // Adding the negated velocity as a velocity change zeroes it, so no momentum carries past
        // the dash.
        rb.AddForce(-rb.velocity, ForceMode.VelocityChange); // jsut in case *momment*
        rb.useGravity = true;
        playerMovement.CanMove(true, 2, false);
    }
}
