/*
 * Scene-side organizer that, on Start, copies the network manager's GamePlayers into its own
 * Players list and one second later calls LateSetupGame, an empty virtual hook for delayed setup.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using TMPro;
using UnityEngine;

public class GameOrganizer : NetworkBehaviour
{

    [SerializeField][Scene] string HudScene = string.Empty;

    CustomNetworkManager room;
    CustomNetworkManager Room
    {
        get
        {
            if(room != null) { return room; }
            // The cast yields null when the active manager is not a CustomNetworkManager.
            return room = NetworkManager.singleton as CustomNetworkManager;
        }
    }

    public List<NetworkGamePlayer> Players { get; } = new List<NetworkGamePlayer>();


    void Start()
    {
        SetupGame();
        StartCoroutine(SetupDelay());
    }

    private IEnumerator SetupDelay()
    {
        yield return new WaitForSeconds(1);
        LateSetupGame();
    }


    //sets up player setting from the character select scene
    public virtual void SetupGame()
    {
        foreach(var player in Room.GamePlayers)
        {
            Players.Add(player);
        }
    }

    public virtual void LateSetupGame()
    {
        
    }
    
}
