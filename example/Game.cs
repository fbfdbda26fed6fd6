// Unity's part, and no more: builds the scenes and prefabs in code (blank placeholders for art), starts the host,
// connects and drops the other players, clicks the lobby buttons and presses the host's keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using Mirror;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Build one Game before any command. Its constructor resets the engine and the Steam persona
/// names, makes the prefabs and subscribes the scene builders. The static helpers below reach the
/// network manager that BuildCharacterSelect adds when the lobby scene loads.
/// </summary>
public class Game
{
    /// <summary>
    /// Parent of every prefab. Because it is inactive, the prefabs are inactive in the hierarchy,
    /// and the physics stub, which only looks at objects active in the hierarchy, ignores their
    /// colliders.
    /// </summary>
    readonly GameObject Prefabs = new GameObject("Prefabs");
    readonly GameObject DefaultPlayerPrefab, RoomPlayerPrefab, DuckPrefab;
    readonly Character[] Characters;
    public GameObject Ball, TargetGroup;
    public readonly List<PlayerUI> Huds = new List<PlayerUI>();
    public Map1 Map;
    /// <summary>
    /// Keyed by player number: the position last given by ReportPosition and the time it was last
    /// sent. double.MinValue means not yet sent, so the next Run sends it at once.
    /// </summary>
    readonly Dictionary<int, (Vector3 at, double sent)> reports = new Dictionary<int, (Vector3, double)>();

    /// <summary>
    /// Throws ArgumentException, which Program reports as a bad line, until a CustomNetworkManager
    /// has set the singleton.
    /// </summary>
    public static CustomNetworkManager Manager { get { return NetworkManager.singleton as CustomNetworkManager ?? throw new ArgumentException("no host yet"); } }

    // A fresh engine and network, with the prefabs kept under an inactive parent.
    public Game()
    {
        // Clears static state from any earlier Game, including the persona names that Host and
        // Join fill.
        Engine.Reset();
        SteamFriends.personaNames.Clear();
        // Switched off before any child is made, so no prefab is ever active in the hierarchy.
        Prefabs.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(Prefabs);
        DefaultPlayerPrefab = Make("Player", Prefabs.transform);
        DefaultPlayerPrefab.AddComponent<NetworkIdentity>();
        DuckPrefab = MakeDuck();
        // Both characters share DuckPrefab for play and differ only in their name and their own
        // preview object.
        Characters = new[] { "Duck", "Drake" }.Select(name =>
        {
            var character = ScriptableObject.CreateInstance<Character>();
            Serialized.Set(character, "characterName", name);
            Serialized.Set(character, "characterPreviewPrefab", Make(name + " Preview", Prefabs.transform));
            Serialized.Set(character, "gameplayCharacterPrefab", DuckPrefab);
            return character;
        }).ToArray();
        // Made after Characters, since MakeRoomPlayer hands that array to the room player.
        RoomPlayerPrefab = MakeRoomPlayer();
        // Runs on every load of either scene, so each load builds its objects again, including a
        // fresh network manager in Character Select.
        SceneManager.sceneLoaded += scene => { if (scene.name == "Character Select") { BuildCharacterSelect(); } else if (scene.name == "GameMap_1") { BuildGameMap(); } };
    }

    /// <summary>
    /// The default tag is Untagged, and a null parent leaves the object at the scene root. Passing
    /// active false is used for the lobby buttons and attack boxes that start hidden.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Adds the box collider before T and returns T, not the collider, so the caller gets the
    /// component it configures next.
    /// </summary>
    static T Box<T>(GameObject go, Vector3 size, bool isTrigger = false) where T : Component, new()
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = isTrigger;
        return go.AddComponent<T>();
    }

    GameObject MakeRoomPlayer()
    {
        var go = Make("Room Player", Prefabs.transform);
        go.AddComponent<NetworkIdentity>();
        var room = go.AddComponent<NetworkRoomPlayerLobby>();
        var canvas = Make("Canvas", go.transform);
        var nameDisplay = Make("Name Display", go.transform);
        Serialized.Set(room, "canvas", canvas.AddComponent<Canvas>());
        // The three lobby controls start hidden.
        Serialized.Set(room, "startButton", Make("Start Button", canvas.transform, false));
        Serialized.Set(room, "ReadyButton", Make("Ready Button", canvas.transform, false));
        Serialized.Set(room, "characterSelectDisplay", Make("Character Select Display", canvas.transform, false));
        Serialized.Set(room, "playerNameDisplay", nameDisplay);
        Serialized.Set(room, "playerNameUI", Make("Player Name", nameDisplay.transform).AddComponent<TMP_Text>());
        Serialized.Set(room, "characterPreviewParent", Make("Preview", go.transform).transform);
        Serialized.Set(room, "characterNameText", Make("Character Name", canvas.transform).AddComponent<TMP_Text>());
        Serialized.Set(room, "characters", Characters);
        return go;
    }

    GameObject MakeDuck()
    {
        // Tagged Player. The local y of 0.9 is half the 1.8 box height, so the duck's bottom sits
        // at y 0, which is the top of the map's ground (centre -0.5, height 1).
        var go = Make("Duck", Prefabs.transform, tag: "Player");
        go.transform.localPosition = new Vector3(0, 0.9f, 0);
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<NetworkGamePlayer>();
        var rb = Box<Rigidbody>(go, new Vector3(1, 1.8f, 1));
        // Kinematic and without gravity, so the physics stub never moves the duck by its velocity;
        // it moves only through MovePosition or its transform.
        rb.isKinematic = true;
        rb.useGravity = false;
        var animator = go.AddComponent<Animator>();
        go.AddComponent<NetworkAnimator>();
        Serialized.Set(go.AddComponent<PlayerAnimationHandler>(), "animator", animator);
        go.AddComponent<PlayerMovement>().enabled = false;
        go.AddComponent<SyncTransform>();
        var damage = go.AddComponent<DamageHandler>();
        damage.maxHealth = 100;
        Serialized.Set(damage, "currentHealth", 100f);
        var combat = go.AddComponent<DuckCombat>();
        // Makes two hidden trigger boxes, stored in the combat fields stillCollider and
        // sideCollider. Each is 1.2 wide at local x 0.9, so it spans x 0.3 to 1.5 in front of the
        // 1-wide body.
        foreach (var name in new[] { "still", "side" })
        {
            var attack = Make(name + " Attack", go.transform, false);
            attack.transform.localPosition = new Vector3(0.9f, 0, 0);
            Serialized.Set(combat, name + "Collider", Box<AttackBox>(attack, new Vector3(1.2f, 1.8f, 1), true));
        }
        go.AddComponent<PlayerMelee>();
        go.AddComponent<PlayerDash>();
        go.AddComponent<resetplayer>();
        return go;
    }

    void BuildCharacterSelect()
    {
        // A new manager is made on each lobby load. The base NetworkManager's OnServerAddPlayer
        // would instantiate playerPrefab. roomPlayerPrefab is given the component, not the
        // GameObject.
        var manager = Make("Network Manager", tag: "NetworkManager").AddComponent<CustomNetworkManager>();
        manager.playerPrefab = DefaultPlayerPrefab;
        Serialized.Set(manager, "characterSelectScene", "Character Select");
        Serialized.Set(manager, "roomPlayerPrefab", RoomPlayerPrefab.GetComponent<NetworkRoomPlayerLobby>());
        Make("Main Camera", tag: "MainCamera").AddComponent<Camera>();
        // Four spawn points, SpawnPos1 to SpawnPos4, at x = i*2-5: that is, -3, -1, 1 and 3.
        for (int i = 1; i <= 4; i++) { Make("SpawnPos" + i).transform.position = new Vector3(i * 2 - 5, 0, 0); }
    }

    void BuildGameMap()
    {
        Make("Main Camera", tag: "MainCamera").AddComponent<Camera>();
        var ground = Make("Ground");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        // 40 wide and centred at x 0, so it spans x -20 to 20 with its top at y 0. With no
        // Rigidbody it counts as ground in the physics stub.
        ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 4);
        Map = Make("Map").AddComponent<Map1>();
        Ball = Make("Ball", tag: "Ball");
        Ball.transform.position = new Vector3(-5, 3, 0);
        Ball.AddComponent<NetworkIdentity>();
        Box<Ball>(Ball, new Vector3(0.5f, 0.5f, 0.5f));
        // This Rigidbody keeps the default useGravity, so the ball falls from y 3. It comes to
        // rest at y 0.25, half its 0.5 box above the ground top.
        Ball.AddComponent<Rigidbody>();
        Ball.AddComponent<NetworkTransform>();
        TargetGroup = Make("Target Group");
        TargetGroup.AddComponent<CinemachineTargetGroup>();
        Serialized.Set(TargetGroup.AddComponent<CameraFocus>(), "extraFocus", Ball);
        // Each map load makes four new HUDs, so the old references are dropped first.
        Huds.Clear();
        for (int n = 1; n <= 4; n++)
        {
            var hud = Make("PlayerUI " + n).AddComponent<PlayerUI>();
            Serialized.Set(hud, "playerNum", n);
            foreach (var image in new[] { "abilityBar", "ultimateBar", "characterProfile", "healthBar" })
            {
                var bar = Make(image, hud.transform).AddComponent<Image>();
                // Health and profile images start full (1); ability and ultimate bars start empty
                // (0).
                bar.fillAmount = image == "healthBar" || image == "characterProfile" ? 1 : 0;
                Serialized.Set(hud, image, bar);
            }
            Huds.Add(hud);
        }
    }

    // The player numbered n: its room player in the lobby, its game player in the match.
    public static NetworkBehaviour Player(int n)
    {
        // Room players are searched before game players, so a number still held by a room player
        // resolves to it. The cast gives both sides of ?? one type. A number held by neither
        // throws ArgumentException.
        return (NetworkBehaviour)Manager.RoomPlayers.FirstOrDefault(p => p.playerNumber == n) ?? Manager.GamePlayers.FirstOrDefault(p => p.playerNum == n)
            ?? throw new ArgumentException("no player " + n);
    }

    /// <summary>
    /// Throws when n resolves only to a game player, not a room player.
    /// </summary>
    public static NetworkRoomPlayerLobby RoomPlayer(int n) { return Player(n) as NetworkRoomPlayerLobby ?? throw new ArgumentException("no room player " + n); }

    // A remote client's command, delivered by calling it on its object.
    public static void Command(Component target, string command, params object[] args)
    {
        // Finds the method by name among public and non-public instance methods and invokes it
        // with args as given, so their count and runtime types must match its parameters.
        target.GetType().GetMethod(command, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }

    public void Host(ulong steamId, string name)
    {
        // The host's Steam ID becomes the local user and gets its name before the lobby loads and
        // the host starts.
        SteamUser.localUser = new CSteamID(steamId);
        SteamFriends.personaNames[steamId] = name;
        SceneManager.LoadScene("Character Select");
        // Called right after LoadScene, so it depends on the Character Select load having built
        // the manager already; otherwise Manager throws.
        Manager.StartHost();
    }

    public NetworkConnection Join(ulong steamId, string name)
    {
        SteamFriends.personaNames[steamId] = name;
        // The remote client's address is its Steam ID as text. The stub's Connect adds its player
        // at once and returns the connection.
        return Manager.Connect(steamId.ToString());
    }

    // Remote player n's client is at (x, y) and reports it every SendInterval, as its SyncTransform does.
    public void ReportPosition(int n, float x, float y) { reports[n] = (new Vector3(x, y, 0), double.MinValue); }

    /// <summary>
    /// Runs the engine for the given seconds. The callback resends each reported position whenever
    /// SendInterval has passed since its last send. For example, with SendInterval 0.1 and a send
    /// at time 2.0, the next send happens in the first callback at time 2.1 or later.
    /// </summary>
    public void Run(float seconds)
    {
        Engine.Run(seconds, () =>
        {
            // Iterates over a copy, since the loop writes the new send time back into reports.
            foreach (var pair in reports.ToList())
            {
                var sync = Player(pair.Key).GetComponent<SyncTransform>();
                if (Time.timeAsDouble < pair.Value.sent + Serialized.Get<float>(sync, "SendInterval")) { continue; }
                Command(sync, "CmdSyncPosition", pair.Value.at);
                reports[pair.Key] = (pair.Value.at, Time.timeAsDouble);
            }
        });
    }

    public static void Press(string action, float x = 1, float y = 0)
    {
        // Direction carries a Vector2 of (x, y); every other action carries x boxed as a float, 1
        // unless given. For example, -1 for Move goes left.
        Keyboard.Press(action, action == "Direction" ? new Vector2(x, y) : (object)x);
    }
}
