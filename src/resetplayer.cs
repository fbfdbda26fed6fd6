/*
 * Player helper that teleports the object to the world origin once it falls to y -20 or lower. It
 * relays a damage command to all clients through an RPC and logs when the local player collides
 * with a Ball-tagged object.
 */
using Mirror;
using UnityEngine;

public class resetplayer : NetworkBehaviour
{
    private void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.y <= -20)
        {
            transform.position = Vector3.zero;
        }
        
    }
    [Command]
    public void CmdTakeDamage(GameObject player, float dmg)
    {
        RpcTakeDamage(player, dmg);
    }
    [ClientRpc]
    private void RpcTakeDamage(GameObject player, float dmg)
    {

    }
    [Client]
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Ball")
        {
            if (isLocalPlayer)
            {
                Debug.Log("ouch");
            }
        }      
    }
}
