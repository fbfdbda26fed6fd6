using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine and network, through the example's scenes and prefabs.
public abstract class GameTest
{
    protected readonly Game game = new Game();

    protected void Lobby()
    {
        game.Host(100, "Ann");
        game.Join(200, "Bob");
        game.Run(0.06f);
    }

    protected void Match()
    {
        Lobby();
        Game.RoomPlayer(1).ReadyUp();
        Game.RoomPlayer(2).ReadyUp();
        Game.RoomPlayer(1).CmdStartGame();
        game.Run(0.1f);
    }

    protected static T Get<T>(object target, string field) { return Serialized.Get<T>(target, field); }
    protected static bool Shown(object target, string field) { return Get<GameObject>(target, field).activeSelf; }
}
