/*
 * Per-player network object that survives scene loads and sits in the network manager's
 * GamePlayers list while its client runs. playerNum and playerName are synced from the server, and
 * PlayerUI finds its player by matching playerNum.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class NetworkGamePlayer : NetworkBehaviour
{
    [SyncVar]
    public int playerNum;
    [SyncVar]
    public string playerName = "missing";

    private CustomNetworkManager room;
    private CustomNetworkManager Room
    {
        get
        {
            if (room != null) { return room; }
            return room = NetworkManager.singleton as CustomNetworkManager;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    //call befor connecting
    public override void OnStartClient()
    {
        //allows loading into gameplay
        DontDestroyOnLoad(gameObject);

        // Every client adds each player it spawns, so the list holds all the players this client
        // knows about until OnStopClient removes them.
        Room.GamePlayers.Add(this);
    }

    
    public override void OnStopClient()
    {
        Room.GamePlayers.Remove(this);
    }

    //get from menu
    [Server]
    public void SetPlayerName(string playerName)
    {
        this.playerName = playerName;
    }
}
