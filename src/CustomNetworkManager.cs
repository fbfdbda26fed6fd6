/*
 * Mirror network manager that runs the character-select lobby on the server. Each joining
 * connection gets a lobby player whose Steam ID is set from the Steam transport. RoomPlayers is
 * the shared list those lobby players add themselves to, and readiness checks, disconnect handling
 * and scene changes all read it. When the host starts the game and every lobby player is ready,
 * the change to a GameMap scene swaps each lobby player for an instance of its chosen gameplay
 * prefab before the base class loads the scene.
 */
using System.Collections.Generic;
using Mirror;
using Steamworks;
using UnityEngine.SceneManagement;
using UnityEngine;

public class CustomNetworkManager : NetworkManager
{
    GameObject[] players;

    [SerializeField][Scene] string characterSelectScene = string.Empty;

    [Header("Room")]
    [SerializeField] private NetworkRoomPlayerLobby roomPlayerPrefab = null;

    public List<NetworkRoomPlayerLobby> RoomPlayers { get; } = new List<NetworkRoomPlayerLobby>();
    public List<NetworkGamePlayer> GamePlayers { get; } = new List<NetworkGamePlayer>();

    public override void OnServerAddPlayer(NetworkConnection conn)
    {
        // The base call adds the default player. In the lobby scene that player is then destroyed
        // and replaced by a room player.
        base.OnServerAddPlayer(conn);

        // The check compares against the literal scene name, so only a scene named exactly
        // "Character Select" gets the lobby player swap.
        if (SceneManager.GetActiveScene().name == "Character Select") {


            NetworkRoomPlayerLobby roomPlayerInstance = Instantiate(roomPlayerPrefab);
            // The default player object is destroyed before the room player takes over the
            // connection, and passing false does not keep the old object's authority.
            NetworkServer.Destroy(conn.identity.gameObject);
            NetworkServer.ReplacePlayerForConnection(conn, roomPlayerInstance.gameObject, false);
        }

         // If the connection's player lacks this component, GetComponent returns null and the
         // Steam ID step is skipped.
         NetworkRoomPlayerLobby player = conn.identity.GetComponent<NetworkRoomPlayerLobby>();
         // The Steam transport knows the user on each connection: the host's own is the local Steam user, a remote
         // connection's address is its user's Steam ID.
         if (player != null) { player.SetSteamId(player.isLocalPlayer ? SteamUser.GetSteamID().m_SteamID : ulong.Parse(conn.address)); }
    }

    public void NotifyPlayersOfReadyState()
    {
        // IsReadyToStart is recomputed for each player, so every start button gets the same
        // answer; with no players it is true.
        foreach (var player in RoomPlayers)
        {
            player.IsReadyToStart(IsReadyToStart());
        }
    }

    private bool IsReadyToStart()
    {
        foreach (var player in RoomPlayers)
        {
            if (!player.isReady) { return false; }
        }
        return true;
    }


    public override void OnServerDisconnect(NetworkConnection conn)
    {
        // When the leaving lobby player was the last unready one, re-notifying the rest enables
        // their start buttons; removing a null component leaves the list unchanged.
        if (conn.identity != null)
        {
            NetworkRoomPlayerLobby player = conn.identity.GetComponent<NetworkRoomPlayerLobby>();
            RoomPlayers.Remove(player);

            NotifyPlayersOfReadyState();
        }

        // The base class then destroys the connection's player objects, so the lookup above has to
        // run before it.
        base.OnServerDisconnect(conn);
    }

    public override void OnStopServer()
    {
        RoomPlayers.Clear();
        GamePlayers.Clear();
    }


    public void StartGame()
    {
        if (SceneManager.GetActiveScene().name == "Character Select")
        {
            // Starting is refused silently while any lobby player is unready; the target map is
            // always GameMap_1.
            if (!IsReadyToStart()) { return; }
            ServerChangeScene("GameMap_1");
        }
    }


    public override void ServerChangeScene(string newSceneName)
    {
        if(SceneManager.GetActiveScene().name == "Character Select" && newSceneName.StartsWith("GameMap")){
            // Walking the list from the end keeps the indices of unvisited entries valid if
            // destroying a lobby player removes it from RoomPlayers during the loop.
            for (int i = RoomPlayers.Count -1; i >= 0; i--)
            {
                var conn = RoomPlayers[i].connectionToClient;

                // The NetworkGamePlayer component of the chosen gameplay prefab is instantiated,
                // and the lobby name and number are copied onto it.
                var gameplayerInstance = Instantiate(RoomPlayers[i].SelectedCharacter().GetComponent<NetworkGamePlayer>());
                gameplayerInstance.SetPlayerName(RoomPlayers[i].playerName);
                gameplayerInstance.playerNum = RoomPlayers[i].playerNumber;


                // The lobby object is destroyed before replacement, the same order used when a
                // player joins.
                NetworkServer.Destroy(conn.identity.gameObject);

                NetworkServer.ReplacePlayerForConnection(conn, gameplayerInstance.gameObject);

            }
        }

        // Any other scene change, or one that does not start from character select, goes straight
        // to the base loader.
        base.ServerChangeScene(newSceneName);

    }

}
