// The example host: reads commands from standard input, one a line, runs each, lets the game run a few frames and
// prints what the code shows. See the README for the commands.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        // Invariant culture makes float.Parse read 0.5 with a dot and makes printed numbers use a
        // dot, whatever the machine's locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        var game = new Game();
        string line;
        // Runs until standard input ends.
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) { continue; }
            // Words are split on spaces with empty entries dropped, so extra spaces between words
            // are harmless.
            try { Do(game, line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException || e is IndexOutOfRangeException || e is InvalidCastException)
            {
                // Only the listed exception types become a message and let the loop go on; any
                // other exception ends the program.
                Console.WriteLine($"bad line '{line}': {e.Message}");
            }
        }
    }

    static void Do(Game game, string[] w)
    {
        // w[0] picks the command, and arguments are read by position through n and f. A missing
        // word throws IndexOutOfRangeException and a non-number throws FormatException, both
        // reported by Main.
        Func<int, int> n = i => int.Parse(w[i]);
        Func<int, float> f = i => float.Parse(w[i]);
        switch (w[0])
        {
            case "host": game.Host(ulong.Parse(w[1]), w[2]); break;
            case "join": game.Join(ulong.Parse(w[1]), w[2]); break;
            // select, ready and start act on room players, so they fail with ArgumentException
            // once the number resolves only to a game player.
            case "select": Game.RoomPlayer(n(1)).CmdSelectButton(n(2)); break;
            case "ready": Game.RoomPlayer(n(1)).ReadyUp(); break;
            // Prints the scene right after asking to start, to show whether the match map loaded.
            case "start": Game.RoomPlayer(n(1)).CmdStartGame(); Console.WriteLine("scene " + SceneManager.GetActiveScene().name); break;
            // Drops the player's client through its connection, as if it had disconnected.
            case "leave": Game.Manager.Disconnect(Game.Player(n(1)).connectionToClient); break;
            // wait and show return without the extra 0.06 seconds that the other commands get.
            case "wait": game.Run(f(1)); return;
            case "show": Show(game); return;
            case "press": Game.Press(w[1], w.Length > 2 ? f(2) : 1, w.Length > 3 ? f(3) : 0); break;
            case "release": UnityEngine.InputSystem.Keyboard.Release(w[1]); break;
            // Player is called first so that an unknown number is rejected before a report is
            // stored for it.
            case "pos": Game.Player(n(1)); game.ReportPosition(n(1), f(2), f(3)); break;
            case "flip": Game.Player(n(1)).GetComponent<SyncTransform>().CmdSyncFlip(f(2)); break;
            default: throw new ArgumentException("unknown command");
        }
        // Every other command is followed by 0.06 seconds of game time, so SyncVar hooks and
        // physics have run before the next line.
        game.Run(0.06f);
    }

    static T Get<T>(object target, string field) { return Serialized.Get<T>(target, field); }

    static void Show(Game game)
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        foreach (var p in Game.Manager.RoomPlayers)
        {
            var preview = Get<Transform>(p, "characterPreviewParent");
            // Names of the preview parent's active children, which show the chosen character.
            var shown = Enumerable.Range(0, preview.childCount).Select(preview.GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name);
            Console.WriteLine($"room player {p.playerNumber} {p.playerName}: character {Get<TMPro.TMP_Text>(p, "characterNameText").text} (preview {string.Join(",", shown)}), "
                + $"ready {p.isReady}, start button {Get<GameObject>(p, "startButton").activeSelf}, owner buttons {Get<GameObject>(p, "ReadyButton").activeSelf}, at {preview.position}");
        }
        foreach (var p in Game.Manager.GamePlayers.OrderBy(p => p.playerNum))
        {
            // A HUD counts only if its number matches and it is active; otherwise the line shows
            // none.
            var hud = game.Huds.FirstOrDefault(h => Get<int>(h, "playerNum") == p.playerNum && h.gameObject.activeSelf);
            var bars = hud == null ? "none" : string.Join(" ", new[] { "healthBar", "abilityBar", "ultimateBar" }.Select(b => $"{b} {Get<UnityEngine.UI.Image>(hud, b).fillAmount:0.##}"));
            var animator = string.Join(" ", p.GetComponent<Animator>().Parameters.Select(a => $"{a.Key}={a.Value}"));
            Console.WriteLine($"game player {p.playerNum} {p.playerName}: at {p.transform.position}, facing {p.transform.right.x}, velocity {p.GetComponent<Rigidbody>().velocity}, "
                + $"health {Get<float>(p.GetComponent<DamageHandler>(), "currentHealth")}, points {p.GetComponent<Combat>().points}, can move {p.GetComponent<PlayerMovement>().canMove}, "
                + $"HUD {bars}, animator {animator}");
        }
        // Ball, TargetGroup and Map are set only by BuildGameMap, so these lines are printed only
        // on the match map.
        if (SceneManager.GetActiveScene().name != "GameMap_1") { return; }
        Console.WriteLine($"ball at {game.Ball.transform.position}, velocity {game.Ball.GetComponent<Rigidbody>().velocity}");
        Console.WriteLine("camera group: " + string.Join(", ", game.TargetGroup.GetComponent<CinemachineTargetGroup>().m_Targets.Select(t => t.target.gameObject.name)));
        Console.WriteLine($"Map1 lists {game.Map.Players.Count} players; hidden HUDs: {string.Join(", ", game.Huds.Where(h => !h.gameObject.activeSelf).Select(h => h.gameObject.name))}");
    }
}
