/*
 * Plays a started match through the shared fixtures and checks the game scene: the switch from
 * room to game players, the map's list, the HUD bars, the camera's target group, movement and
 * jumps from key presses, attacks and their cooldown, status effects, remote glide, the ball and
 * the fall reset. Ann is driven by presses, while Bob's actions reach her as commands sent by name
 * through Game.Command. Private values are read through Serialized.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchTests : GameTest
{
    static NetworkGamePlayer Ann { get { return (NetworkGamePlayer)Game.Player(1); } }
    static NetworkGamePlayer Bob { get { return (NetworkGamePlayer)Game.Player(2); } }
    static float Health(Component p) { return Get<float>(p.GetComponent<DamageHandler>(), "currentHealth"); }
    static Animator Anim(Component p) { return p.GetComponent<Animator>(); }
    static bool CanMove { get { return Ann.GetComponent<PlayerMovement>().canMove; } }
    static Rigidbody Body { get { return Ann.GetComponent<Rigidbody>(); } }
    /// <summary>
    /// HUDs are numbered from 1 here but indexed from 0 in game.Huds.
    /// </summary>
    float Bar(int hud, string bar) { return Get<Image>(game.Huds[hud - 1], bar).fillAmount; }
    /// <summary>
    /// Puts Ann's GameObject ahead of the other arguments, so each command Bob sends targets Ann.
    /// </summary>
    static void BobHits(string command, params object[] args) { Game.Command(Bob.GetComponent<Combat>(), command, new object[] { Ann.gameObject }.Concat(args).ToArray()); }

    void BobAt(float x)
    {
        // Reports Bob at the given x and height 0.9, then runs two seconds so his glide has
        // settled before the test goes on.
        game.ReportPosition(2, x, 0.9f);
        game.Run(2);
    }

    [Fact]
    public void SceneChangeTurnsRoomPlayersIntoNamedGamePlayersThatSurviveTheLoad()
    {
        Match();
        Assert.Equal("GameMap_1", SceneManager.GetActiveScene().name);
        Assert.Empty(Game.Manager.RoomPlayers);
        Assert.Equal(new[] { "1 Ann", "2 Bob" }, Game.Manager.GamePlayers.Select(p => p.playerNum + " " + p.playerName).OrderBy(s => s));
        Assert.All(Game.Manager.GamePlayers, p => Assert.True(p.gameObject.activeInHierarchy && p.GetComponent<DuckCombat>() != null));
        // A player joining after the match has started gets no game player.
        game.Join(300, "Cid");
        Assert.Equal(2, Game.Manager.GamePlayers.Count);
    }

    [Fact]
    public void MapListsEachPlayerOnceAtStartAndAfterLateSetup()
    {
        Match();
        Assert.Equal(2, game.Map.Players.Count);
        // The 1.1 seconds cover the map's later setup, which must not list anyone twice.
        game.Run(1.1f);
        Assert.Equal(2, game.Map.Players.Count);
    }

    [Fact]
    public void HudBindsItsPlayerOrHidesAndFillsAbilityThenUltimate()
    {
        Match();
        Assert.Equal(new[] { true, true, false, false }, game.Huds.Select(h => h.gameObject.activeSelf));
        var combat = Ann.GetComponent<Combat>();
        // The expected fills match running totals of 50, 150 and 90 points with 100 per bar: half
        // an ability bar, then a full one plus half an ultimate, then an empty ultimate.
        combat.CmdUpdatePoints(50);
        Assert.Equal(0.5f, Bar(1, "abilityBar"));
        combat.CmdUpdatePoints(100);
        Assert.Equal(1, Bar(1, "abilityBar"));
        Assert.Equal(0.5f, Bar(1, "ultimateBar"));
        combat.CmdUpdatePoints(-60);
        Assert.Equal(0, Bar(1, "ultimateBar"));
    }

    [Fact]
    public void CameraFocusHoldsTheBallAndEveryPlayer()
    {
        Match();
        var focus = game.TargetGroup.GetComponent<CameraFocus>();
        Func<GameObject[]> members = () => game.TargetGroup.GetComponent<CinemachineTargetGroup>().m_Targets.Select(t => t.target.gameObject).ToArray();
        Assert.Equal(new[] { game.Ball }.Concat(Game.Manager.GamePlayers.Select(p => p.gameObject)), members());
        focus.RemoveFromFocus(Bob.gameObject);
        Assert.DoesNotContain(Bob.gameObject, members());
        focus.AddToFocus(Bob.gameObject);
        Assert.Contains(Bob.gameObject, members());
    }

    [Fact]
    public void MoveTurnsRunsAndStopsOnRelease()
    {
        Match();
        float x = Ann.transform.position.x;
        Game.Press("Move", -1);
        game.Run(0.5f);
        // Half a second at -1 moves about 2.5 units, so she runs at about 5 units a second. Her
        // facing turns so right points along -x.
        Assert.InRange(Ann.transform.position.x, x - 2.55f, x - 2.45f);
        Assert.Equal(-1, Ann.transform.right.x);
        Assert.True(Anim(Ann).GetBool("Run"));
        Keyboard.Release("Move");
        x = Ann.transform.position.x;
        game.Run(0.2f);
        // After release she stops dead with no drift, and Run goes false.
        Assert.Equal(x, Ann.transform.position.x);
        Assert.False(Anim(Ann).GetBool("Run"));
    }

    [Fact]
    public void JumpThenOneDoubleJumpUntilTheGroundGivesItBack()
    {
        Match();
        BobAt(5);
        // The loop runs twice to prove that landing gives back the double jump.
        for (int landing = 0; landing < 2; landing++)
        {
            Game.Press("Jump");
            Assert.Equal(1, Anim(Ann).GetInteger("DoubleJumps"));
            game.Run(0.2f);
            Assert.False(Anim(Ann).GetBool("Grounded"));
            Game.Press("Jump");
            // The jump in the air sets the upward speed to 5 and uses up the one double jump.
            Assert.Equal(5, Body.velocity.y);
            Assert.Equal(0, Anim(Ann).GetInteger("DoubleJumps"));
            game.Run(0.1f);
            // A third press in the air changes nothing: gravity has already brought the speed
            // below 5.
            Game.Press("Jump");
            Assert.True(Body.velocity.y < 5);
            game.Run(2);
            // Two seconds later she rests on the ground at 0.9.
            Assert.Equal(0.9f, Ann.transform.position.y);
            Assert.True(Anim(Ann).GetBool("Grounded"));
        }
    }

    [Fact]
    public void NeutralAttackHurtsWhoItTouchesAndGivesPoints()
    {
        Match();
        BobAt(1.5f);
        var box = Get<AttackBox>(Ann.GetComponent<DuckCombat>(), "stillCollider").gameObject;
        Game.Press("Attack1");
        Assert.True(Anim(Ann).GetBool("AttackStill") && box.activeSelf);
        game.Run(0.1f);
        // One neutral hit costs Bob 10 health and gives Ann 10 points. By 0.3 seconds the hit box
        // has switched off again.
        Assert.Equal(90, Health(Bob));
        Assert.Equal(10, Ann.GetComponent<Combat>().points);
        game.Run(0.2f);
        Assert.False(box.activeSelf);
    }

    [Fact]
    public void SideAttackDashesAlongTheFacingWithMovementLocked()
    {
        Match();
        BobAt(-2);
        Game.Press("Move", -1);
        Keyboard.Release("Move");
        Game.Press("Direction", -1, 0);
        float x = Ann.transform.position.x;
        Game.Press("Attack1");
        Assert.False(CanMove);
        Assert.True(Anim(Ann).GetBool("AttackSide"));
        game.Run(0.3f);
        // The dash covers 43 × 0.2 = 8.6 units to the left, passing Bob at -2 for one hit. The
        // attack cooldown outlasts the 0.3 seconds.
        Assert.Equal(x - 43 * 0.2f, Ann.transform.position.x, 3);
        Assert.True(CanMove);
        Assert.Equal(90, Health(Bob));
        Assert.False(Ann.GetComponent<Combat>().canAttack);
    }

    [Fact]
    public void DirectionPicksTheAttackAndCooldownRefusesAttacks()
    {
        Match();
        BobAt(1.5f);
        foreach (var y in new[] { 1, -1 })
        {
            Game.Press("Direction", 0, y);
            Game.Press("Attack1");
        }
        // Neither the up nor the down attack touches Bob at 1.5.
        game.Run(0.3f);
        Assert.Equal(100, Health(Bob));
        Keyboard.Release("Direction");
        Game.Press("Attack1");
        game.Run(0.3f);
        Game.Press("Attack1");
        game.Run(0.3f);
        // Only one of the two neutral presses lands by this check, so at least one falls inside
        // the cooldown. After another 0.5 seconds the next press lands, leaving 80.
        Assert.Equal(90, Health(Bob));
        game.Run(0.5f);
        Game.Press("Attack1");
        game.Run(0.1f);
        Assert.Equal(80, Health(Bob));
    }

    [Fact]
    public void BeingHitLowersHealthLocksMovementForTheEffectAndKnocksBack()
    {
        Match();
        BobHits("CmdDealInstantDamage", 20f);
        Assert.Equal(80, Health(Ann));
        // 20 damage leaves 80 of 100 health, a 0.8 bar.
        Assert.Equal(0.8f, Bar(1, "healthBar"));
        BobHits("CmdSetStatusEffect", StatusEffect.Knocked, 0.5f);
        Assert.False(CanMove);
        Assert.True(Anim(Ann).GetBool("KnockedDown"));
        // 0.6 seconds outlasts the 0.5-second effect, so movement and the animation come back.
        game.Run(0.6f);
        Assert.True(CanMove);
        Assert.False(Anim(Ann).GetBool("KnockedDown"));
        BobHits("CmdSetStatusEffect", StatusEffect.Hurt, 0.5f);
        Assert.True(Anim(Ann).GetBool("TakeDamage"));
        game.Run(0.6f);
        BobHits("CmdSetStatusEffect", StatusEffect.Stun, 0.5f);
        Assert.False(CanMove);
        BobHits("CmdKnockback", 3f, Vector3.up);
        Assert.Equal(3, Body.velocity.y);
    }

    [Fact]
    public void AShorterHurtDoesNotGiveBackMovementLockedByADash()
    {
        Match();
        Game.Press("Direction", 1, 0);
        Game.Press("Attack1");
        BobHits("CmdSetStatusEffect", StatusEffect.Hurt, 0.05f);
        // At 0.1 seconds the short hurt has ended, but the dash still holds the lock; by 0.3
        // seconds it is free. A new hurt then locks again.
        game.Run(0.1f);
        Assert.False(CanMove);
        game.Run(0.2f);
        Assert.True(CanMove);
        BobHits("CmdSetStatusEffect", StatusEffect.Hurt, 0.05f);
        Assert.False(CanMove);
    }

    [Fact]
    public void RemotePlayersGlideToReportedPositionsAndTurn()
    {
        Match();
        game.ReportPosition(2, 3, 0.9f);
        game.Run(0.3f);
        // Partway after 0.3 seconds, Bob is neither at the start nor at 3. Within 0.05 of 3 once
        // settled.
        Assert.InRange(Bob.transform.position.x, 0.1f, 2.9f);
        game.Run(2);
        Assert.InRange(Bob.transform.position.x, 2.95f, 3.05f);
        Bob.GetComponent<SyncTransform>().CmdSyncFlip(-1);
        Assert.Equal(-1, Bob.transform.right.x);
    }

    [Fact]
    public void BallBouncesBackFromTheTopAndNeverGoesSlowerThanStartSpeed()
    {
        Match();
        var ball = game.Ball.GetComponent<Ball>();
        var body = game.Ball.GetComponent<Rigidbody>();
        game.Run(1);
        ball.BallVelocity(-Vector3.right, 2);
        // The two cases fit a speed of 4 plus twice the second argument, pointed against the given
        // direction.
        Assert.Equal(new Vector3(8, 0, 0), body.velocity);
        ball.BallVelocity(-Vector3.right, 4);
        Assert.Equal(new Vector3(12, 0, 0), body.velocity);
        body.velocity = new Vector3(0, 5, 0);
        game.Ball.transform.position = new Vector3(1, 50, 0);
        game.Run(0.02f);
        // Moving up at 5 from y 50, one frame later the ball is held at or just under 40 and
        // heading down.
        Assert.InRange(game.Ball.transform.position.y, 39.8f, 40);
        Assert.True(body.velocity.y < 0);
    }

    [Fact]
    public void FallingOffResetsToTheOriginAndTheBallHurtsOnlyTheLocalPlayer()
    {
        Match();
        Ann.transform.position = new Vector3(5, -25, 0);
        game.Run(0.02f);
        // One frame below the map sends her back to x 0.
        Assert.Equal(0, Ann.transform.position.x);
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        Ann.transform.position = new Vector3(3, 0.9f, 0);
        game.Ball.transform.position = new Vector3(3, 2.5f, 0);
        game.Run(0.5f);
        game.Ball.transform.position = Bob.transform.position + new Vector3(0, 1.5f, 0);
        game.Run(0.5f);
        Console.SetOut(console);
        // The ball passes over Ann, then over Bob, yet "ouch" is printed once, so only the local
        // player reacts.
        Assert.Single(log.ToString().Split('\n'), l => l.Trim() == "ouch");
    }
}
