using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LobbyTests
{
    readonly Game game = new Game();

    [Fact]
    public void HostStartsAsRoomPlayerOne()
    {
        game.Host(100, "Ann");
        game.Run(0.06f);
        var host = Game.RoomPlayer(1);
        Assert.Equal(new[] { host }, Game.Manager.RoomPlayers);
        Assert.Equal(-3, Serialized.Get<Transform>(host, "characterPreviewParent").position.x);
    }
}
