/*
 * Mirrors an owned object's position and facing onto other clients. The owner sends its position
 * at most once per SendInterval; the server relays it, and other clients smooth toward it each
 * frame. Flips take the same command-then-RPC route.
 */
using UnityEngine;
using Mirror;

public class SyncTransform : NetworkBehaviour
{
    /// <summary>
    /// Seconds between position sends; 0.1 gives up to ten sends per second.
    /// </summary>
    [SerializeField][Range(0.0f, 1.0f)] private float SendInterval = 0.1f;
    private double lastSendTime;

    private Vector3 velocity = Vector3.zero;
    public float smoothTime = 0.3f;
    bool state = true;

    Vector3 newPos, oldPos;

    Vector3 lagDistance, distanceToNewPos;
    public Vector3 podfs;
    public float done;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            state = !state;
        }

        #region lerping
        if (!hasAuthority)
        {
            transform.position = Vector3.SmoothDamp(transform.position, newPos, ref velocity, smoothTime);
        }
        #endregion
        if (!hasAuthority) { return; }
        if (NetworkTime.localTime >= lastSendTime + SendInterval)
        {
            CmdSyncPosition(transform.position);
            lastSendTime = NetworkTime.localTime;
        }
    }

    [Command]
    void CmdSyncPosition(Vector3 pos)
    {
        RpcSyncPosition(pos);
    }

    [ClientRpc]
    void RpcSyncPosition(Vector3 Pos)
    {
        // The owner already moves itself, so it ignores its own relayed position.
        if (hasAuthority) { return; }
        oldPos = newPos;
        newPos = Pos;
    }

    [Command]
    public void CmdSyncFlip(float direction)
    {
        RpcSyncFlip(direction);
    }

    [ClientRpc]
    void RpcSyncFlip(float direction)
    {
        if (hasAuthority) { return; }

        // Only exactly -1 turns the object 180 degrees; any other value resets rotation.
        if (direction == -1f)
        {
            transform.localEulerAngles = new Vector3(0f, -180f, 0f);
        }
        else
        {
            transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
    }
}
