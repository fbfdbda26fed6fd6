/*
 * Checks the lobby end to end through the shared fixtures: how room players are numbered and
 * placed, which owner buttons show, the names they carry, character selection, readiness, who may
 * start the match and what changes when a player leaves. The helpers read private fields through
 * Serialized, so the assertions see the objects the scenes built.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// World x of the preview parent, which shows where each player's slot sits in the lobby.
    /// </summary>
    static float X(NetworkRoomPlayerLobby p) { return Get<Transform>(p, "characterPreviewParent").position.x; }
    static string Preview(NetworkRoomPlayerLobby p)
    {
        var t = Get<Transform>(p, "characterPreviewParent");
        // Gives the character name followed by each preview child's activeSelf, so "Duck
        // True,False" means the first of two models is shown.
        return Get<TMPro.TMP_Text>(p, "characterNameText").text + " " + string.Join(",", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject.activeSelf));
    }

    [Fact]
    public void HostBecomesRoomPlayerOneAtItsSpawnAfterADelay()
    {
        game.Host(100, "Ann");
        var host = Game.RoomPlayer(1);
        Assert.Equal(host.gameObject, Game.Manager.RoomPlayers.Single().connectionToClient.identity.gameObject);
        // The host starts at x 0 and only reaches its slot at -3 once 0.06 seconds of frames have
        // run.
        Assert.Equal(0, X(host));
        game.Run(0.06f);
        Assert.Equal(-3, X(host));
        Assert.True(Shown(host, "ReadyButton") && Shown(host, "characterSelectDisplay"));
        Assert.Equal("Duck True,False", Preview(host));
    }

    [Fact]
    public void JoinersAreNumberedInOrderWithoutOwnerButtonsOnTheHost()
    {
        game.Host(100, "Ann");
        game.Join(200, "Bob");
        game.Join(300, "Cid");
        game.Run(0.06f);
        Assert.Equal(new[] { 1, 2, 3 }, Game.Manager.RoomPlayers.Select(p => p.playerNumber));
        // With the host at -3, the third player at 1 fits slots two units apart by player number.
        Assert.Equal(1, X(Game.RoomPlayer(3)));
        Assert.False(Shown(Game.RoomPlayer(2), "ReadyButton") || Shown(Game.RoomPlayer(2), "characterSelectDisplay"));
        Assert.Null(GameObject.Find("Player(Clone)"));
    }

    [Fact]
    public void NamesComeFromSteam()
    {
        Lobby();
        Assert.Equal(new[] { "Ann", "Bob" }, Game.Manager.RoomPlayers.Select(p => p.playerName));
    }

    [Fact]
    public void SelectSwitchesThePreviewAndIgnoresIndicesOutOfRange()
    {
        Lobby();
        var bob = Game.RoomPlayer(2);
        bob.CmdSelectButton(1);
        game.Run(0.02f);
        Assert.Equal("Drake False,True", Preview(bob));
        // With two characters, 2 and -1 fall outside the range and leave Bob on Drake.
        bob.CmdSelectButton(2);
        bob.CmdSelectButton(-1);
        game.Run(0.02f);
        Assert.Equal("Drake False,True", Preview(bob));
        // A clone made by Instantiate is checked with no frame run, by calling
        // UpdatePreviewCharacter on it directly; it ends on Duck.
        var copy = Object.Instantiate(bob);
        Game.Command(copy, "UpdatePreviewCharacter", 1, 0);
        Assert.Equal("Duck True,False", Preview(copy));
    }

    [Fact]
    public void StartButtonsShowOnlyOnceEveryoneIsReady()
    {
        Lobby();
        Game.RoomPlayer(1).ReadyUp();
        Assert.True(Game.RoomPlayer(1).isReady);
        Assert.DoesNotContain(Game.Manager.RoomPlayers, p => Shown(p, "startButton"));
        Game.RoomPlayer(2).ReadyUp();
        Assert.All(Game.Manager.RoomPlayers, p => Assert.True(Shown(p, "startButton")));
    }

    [Fact]
    public void OnlyTheFirstPlayerStartsAndOnlyWhenAllAreReady()
    {
        Lobby();
        Game.RoomPlayer(1).ReadyUp();
        // Starting before Bob is ready, or starting from player 2, leaves the scene as it was.
        // Only player 1 with everyone ready loads GameMap_1.
        Game.RoomPlayer(1).CmdStartGame();
        Assert.Equal("Character Select", SceneManager.GetActiveScene().name);
        Game.RoomPlayer(2).ReadyUp();
        Game.RoomPlayer(2).CmdStartGame();
        Assert.Equal("Character Select", SceneManager.GetActiveScene().name);
        Game.RoomPlayer(1).CmdStartGame();
        Assert.Equal("GameMap_1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LeavingDropsThePlayerAndRecomputesReady()
    {
        Lobby();
        Game.RoomPlayer(1).ReadyUp();
        // Dropping Bob's connection leaves only the ready host, so readiness is recomputed and its
        // start button shows.
        Game.Manager.Disconnect(Game.RoomPlayer(2).connectionToClient);
        Assert.Equal(new[] { 1 }, Game.Manager.RoomPlayers.Select(p => p.playerNumber));
        Assert.True(Shown(Game.RoomPlayer(1), "startButton"));
    }
}
