/*
 * Lobby player for the character select scene, spawned by the network manager for each connection.
 * On start, a client adds it to the manager's RoomPlayers, picks a player number and, shortly
 * after, moves its preview and name display to the matching spawn point, showing the selection and
 * ready controls only to the owning client. Character choice and readiness go to the server as
 * commands and come back through SyncVar hooks that switch the preview model or refresh the UI.
 * The Steam ID SyncVar resolves the shown name, and the server later reads SelectedCharacter to
 * spawn the gameplay prefab.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using Steamworks;
using TMPro;
using UnityEngine;

public class NetworkRoomPlayerLobby : NetworkBehaviour
{
    [SerializeField] GameObject startButton;
    [SerializeField] TMP_Text playerNameUI;
    [SerializeField] Camera camera;
    [SyncVar] public int playerNumber;
    [SyncVar(hook = nameof(HandleReadyStatusChanged))] public bool isReady;
    [SerializeField] TMP_Text[] playerReadyTexts = new TMP_Text[4];

    Animator animator;


    //Character select fields
    [SerializeField] Canvas canvas;
    [SyncVar(hook = nameof(HandleSteamIdUpdated))]
    ulong steamId;
    [SerializeField] GameObject characterSelectDisplay;
    [SerializeField] GameObject ReadyButton;
    [SerializeField] GameObject playerNameDisplay;
    [SerializeField] Transform characterPreviewParent;
    [SerializeField] TMP_Text characterNameText;
    [SerializeField] private Character[] characters;
    /// <summary>
    /// Index shared by characters and characterInstances; its hook switches which preview is
    /// active.
    /// </summary>
    [SerializeField][SyncVar(hook = nameof(UpdatePreviewCharacter))] int currentCharacterIndex;
    GameObject characterPeviewInstance;
    CustomNetworkManager room;



    public string playerName = "missing";




    private void Awake()
    {
        animator = GetComponent<Animator>();
        // Requires an object tagged MainCamera in the scene; the canvas renders against it.
        camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        canvas.worldCamera = camera;

        // Previews are only built when the parent is empty; otherwise its children are the previews. The
        // instances keep the same order as characters, so one index serves both.
        if(characterPreviewParent.childCount == 0) {

            foreach (var character in characters)
            {
                GameObject ch = Instantiate(character.CharacterPreviewPrefab, characterPreviewParent);
                ch.transform.localPosition = new Vector3(0,0,0);
                ch.SetActive(false);
                characterInstances.Add(ch);

            }
        }
        else {
            for (int i = 0; i < characterPreviewParent.childCount; i++) { characterInstances.Add(characterPreviewParent.GetChild(i).gameObject); }
        }

        // The serialized starting index must be within both characterInstances and characters.
        characterInstances[currentCharacterIndex].SetActive(true);
        characterNameText.text = characters[currentCharacterIndex].CharacterName;

        if (characterSelectDisplay.activeSelf) { Debug.LogError($"{this} characterSelectDisplay needs do be disabled"); }
    }

    List<GameObject> characterInstances = new List<GameObject>();

 
    //sets player number based on order in the playerlist
    public void SetPlayerNumber()
    {
        playerNumber = playerNum();
    }

    /// <summary>
    /// Counts lobby players until it meets one whose number equals the count so far or is still 0,
    /// and returns the count including that player. Example: numbers [1, 0] give i=1 after the
    /// first entry (1 is neither 0 nor 0), then the 0 entry makes i=2, so this player gets 2. If
    /// none match, the result is the list length.
    /// </summary>
    private int playerNum()
    {
        int i = 0;
        foreach (var player in Room.RoomPlayers)
        {
            int num = player.playerNumber;
            if (i == num || num == 0)
            {
                i++;
                break;
            }
            i++;
        }
        return i;
    }

    //sets steam id of LOCAL player
    public void SetSteamId(ulong steamId)
    {
        this.steamId = steamId;
    }

    //obtains player name from steam info
    private void HandleSteamIdUpdated(ulong oldSteamId, ulong newSteamId)
    {
        // Runs as a SyncVar hook when the server changes steamId, turning the ID into a persona
        // name through the Steam friends API.
        var cSteamId = new CSteamID(newSteamId);
        playerName = SteamFriends.GetFriendPersonaName(cSteamId);
        playerNameUI.text = playerName;
}

   
    CustomNetworkManager Room
    {
        get
        {
            if(room != null) { return room; }
            return room = NetworkManager.singleton as CustomNetworkManager;
        }
    }

    [Command]
    public void CmdSelectButton(int characterIndex)
    {
        // Out-of-range indices from the client are dropped, so the hook and SelectedCharacter can
        // index the arrays directly.
        if (characterIndex < 0 || characterIndex >= characters.Length) { return; }

        currentCharacterIndex = characterIndex;
    }

    [Command]
    public void CmdReadyUp()
    {
        // Readiness only ever turns on here; afterwards every lobby player's start button is
        // re-evaluated.
        isReady = true;
        Room.NotifyPlayersOfReadyState();
    }


    //sets which prefab will be spawned in the game for the player
    [Server]
    public GameObject SelectedCharacter()
    {
        return characters[currentCharacterIndex].GameplayCharacterPrefab;
    }

    //disables/enables the start button depending on all ready state
    public void IsReadyToStart(bool state)
    {
        startButton.SetActive(state);
    }

    //for the host clicking the start button to start the game
    [Command]
    public void CmdStartGame()
    {
        // Only the connection of the first entry in RoomPlayers may start the game; commands from
        // anyone else are ignored.
        if (Room.RoomPlayers[0].connectionToClient != connectionToClient) { return; }

        Room.StartGame();
    }



    //sets player position, sets buttons
    public void SetupMe()
    {
       // Needs a scene object named SpawnPos plus the player number, e.g. SpawnPos2 for player 2;
       // if Find returns null, reading transform throws.
       Transform spawnArea = GameObject.Find("SpawnPos" + playerNumber.ToString()).transform;
        characterPreviewParent.position = spawnArea.position;
        playerNameDisplay.transform.position = spawnArea.position;

        // The position changes apply on every client, but the controls only appear on the client
        // with authority over this object.
        if (!hasAuthority) { return; }
        ReadyButton.SetActive(true);
        characterSelectDisplay.SetActive(true);
    }



    public override void OnStartClient()
    {
        // Adding before numbering matters, because playerNum walks RoomPlayers and must reach this
        // player.
        Room.RoomPlayers.Add(this);
        playerNameUI.text = playerName;

        SetPlayerNumber();

        // SetupMe runs after a short delay and reads playerNumber to find the spawn point.
        StartCoroutine(LoadTimer());
    }

    public override void OnStopClient()
    {
        Room.RoomPlayers.Remove(this);
    }


    void UpdatePreviewCharacter(int oldValue, int newValue)
    {
        // Both indices must be valid in characterInstances, which relies on the preview count
        // matching characters.Length checked by CmdSelectButton.
        characterInstances[oldValue].SetActive(false);
        characterInstances[newValue].SetActive(true);

        characterNameText.text = characters[newValue].CharacterName;


    }

    public void ReadyUp()
    {
        CmdReadyUp();
    }

    public void HandleReadyStatusChanged(bool oldValue, bool newValue)
    {
        UpdateUIPublic();
    }


    public void UpdateUIPublic()
    {
        
    }

    private IEnumerator LoadTimer()
    {


        yield return new WaitForSeconds(.05f);
        SetupMe();

    }
}
