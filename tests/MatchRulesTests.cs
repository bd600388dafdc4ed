using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// A live match with this process as the host and the built start as its client: the rules are
/// checked on the host, which is the match's authority.
/// </summary>
public sealed class LiveMatch : IDisposable
{
    public readonly InProcessGame game;
    readonly PlayerProcess client;

    public LiveMatch()
    {
        int port = Scratch.FreePort();
        game = new InProcessGame(new Options { scene = "MatchScene", mode = BuildMode.Host, port = port });
        game.Step(0.2f);
        client = new PlayerProcess("client", "--scene", "MatchScene", "--mode", "Client", "--port", port.ToString(), "--duration", "900");
        // Joining takes the client's wall time, so the host waits at about the same pace.
        for (int i = 0; i < 1200 && state.status != MatchStatus.Regulation; i++) {
            EngineHost.Step(0.05f);
            Thread.Sleep(25);
        }
        Assert.Equal(MatchStatus.Regulation, state.status);
    }

    public MatchStateController state { get { return UnityEngine.Object.FindObjectOfType<MatchStateController>(); } }
    public MatchSceneController scene { get { return UnityEngine.Object.FindObjectOfType<MatchSceneController>(); } }
    public ShipController Ship(int shipID) { return scene.shipControllers[shipID]; }

    /// <summary>
    /// Deploys a unit through the match's authority, at x in that ship's own frame, and returns it
    /// once its ship has placed it.
    /// </summary>
    public UnitController Deploy(UnitType type, int shipID, float x, int lane)
    {
        var before = new HashSet<UnitController>(UnityEngine.Object.FindObjectsOfType<UnitController>());
        state.DeployUnit(type, Ship(shipID), x, lane, null);
        game.Step(0.1f, 0.02f);
        return UnityEngine.Object.FindObjectsOfType<UnitController>().Single(u => !before.Contains(u) && u.unitType == type);
    }

    /// <summary>
    /// Removes every unit but the doors, for the next check.
    /// </summary>
    public void Clear()
    {
        foreach (var unit in UnityEngine.Object.FindObjectsOfType<UnitController>())
            if (unit.unitData.category != UnitCategory.Door)
                unit.Killed(true);
        game.Step(0.1f, 0.02f);
    }

    public void Dispose()
    {
        game.Dispose();
        client.Dispose();
    }
}

/// <summary>
/// The rules the match jobs rest on: seating and readiness, the card order after a deploy, the unit
/// message queue, sight, targeting, movement and damage.
/// </summary>
public class MatchRulesTests : IClassFixture<LiveMatch>
{
    readonly LiveMatch match;

    public MatchRulesTests(LiveMatch _match)
    {
        match = _match;
        match.Clear();
    }

    [Fact]
    public void SeatsFollowTheJoiningOrderAndCloseWhenTheMatchRuns()
    {
        var host = match.Ship(0).playerController;
        var remote = match.Ship(1).playerController;
        Assert.Equal((0, 1), (match.Ship(0).playerID, match.Ship(1).playerID));
        // Each ship stands at its own end of the board, on the side of its doors.
        Assert.True(match.Ship(0).transform.position.x < 0 && match.Ship(1).transform.position.x > 0);
        // Nobody is seated once the match runs.
        match.scene.InitializeServerPlayer(remote, 0);
        Assert.Same(host, match.Ship(0).playerController);
        Assert.Equal(2, match.scene.playerControllers.Count);
        Assert.Contains("Can't accept new player into match since match status is: Regulation", match.game.Output);
    }

    [Fact]
    public void PlayedCardGoesToTheBackAndTheShownCardTakesItsSlot()
    {
        var ship = match.Ship(0);
        match.game.StepUntil(() => ship.energy >= 5, 20);
        var before = ship.cardSortOrder.ToArray();
        float energy = ship.energyVal;
        var card = UnityEngine.Object.FindObjectsOfType<CardController>().Single(c => c.cardData.id == before[0] && c.transform.position.y < 0);
        // Drag the first card of the hand onto the middle lane, as a player does.
        foreach (var (x, y, down) in new[] { (card.transform.position.x, card.transform.position.y, true), (-3f, 0.3f, true), (-3f, 0.3f, false) }) {
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)));
            Input.SetMouseButton(0, down);
            match.game.Step(0.1f);
        }
        Assert.Equal(CardStatus.Deploying, card.status);
        match.game.StepUntil(() => card.status == CardStatus.NotAvailable, 3);
        var after = ship.cardSortOrder.ToArray();
        Assert.Equal(before[5], after[0]);
        Assert.Equal(before.Skip(1).Take(4), after.Skip(1).Take(4));
        Assert.Equal(before[6], after[5]);
        Assert.Equal(new[] { before[0], before[7], before[8] }.OrderBy(i => i), after.Skip(6).OrderBy(i => i));
        Assert.True(ship.energyVal < energy - card.unitData.energyCost + 1);
    }

    [Fact]
    public void QueuedUnitMessagesRunInMatchTimeOrder()
    {
        var ship = match.Ship(0);
        float now = match.state.matchTime;
        // All three are due in the same step: they run earliest first, whatever order they came in.
        foreach (var (id, offset) in new[] { (901, -0.05f), (902, -0.03f), (903, -0.04f) })
            ship.AddToUnitStateQueue(new UnitStateMsg { type = UnitStateMsg.MsgType.DeployUnit, playerID = ship.playerID, unitID = id, matchTime = now + offset, shipID = 0, x = -2, laneID = 2, unitType = UnitType.Box, randomInts = new int[0] });
        match.game.Step(0.04f, 0.02f);
        var order = match.game.Output.Split('\n').Where(l => l.StartsWith("[Info] ProcessUnitStateChange: DeployUnit (0:90")).Select(l => l.Substring(l.IndexOf("(0:") + 3, 3));
        Assert.Equal(new[] { "901", "903", "902" }, order);
    }

    [Fact]
    public void TargetsAreEnemiesInReachAndTheWeakestIsChosen()
    {
        var strong = match.Deploy(UnitType.Bear, 1, 0.05f, 1);
        var weak = match.Deploy(UnitType.Lemmings, 1, 0.0f, 1);
        var grunt = match.Deploy(UnitType.Grunt, 0, -0.3f, 1);
        var friend = match.Deploy(UnitType.Grunt, 0, -0.5f, 1);
        var mine = match.Deploy(UnitType.Landmine, 1, 3f, 1);
        var otherLaneDoor = match.Ship(1).GetUnitController(3);
        var sameLaneDoor = match.Ship(1).GetUnitController(4);
        Assert.True(grunt.canBeTargetedByMe(weak));
        Assert.False(grunt.canBeTargetedByMe(friend));
        Assert.False(grunt.canBeTargetedByMe(otherLaneDoor));
        Assert.True(grunt.canBeTargetedByMe(sameLaneDoor));
        Assert.False(mine.canBeTargetedByMe(grunt), "a unit still activating targets nothing");

        match.game.Step(0.5f, 0.02f);
        Assert.Contains(strong, grunt.targetList);
        Assert.Same(weak, grunt.targetObj);
        Assert.Equal(UnitStatus.Attacking, grunt.status);
    }

    [Fact]
    public void UnitsWalkToTheOtherShipAndStopAtAnEnemyUnlessTheyPassIt()
    {
        var grunt = match.Deploy(UnitType.Grunt, 0, -4f, 2);
        var enemy = match.Deploy(UnitType.Grunt, 1, 4f, 2);
        float speed = GameConstants.UNIT_SPEEDS[grunt.unitData.speedTier];
        float x = grunt.transform.position.x, enemyX = enemy.transform.position.x;
        match.game.Step(2f, 0.02f);
        Assert.InRange(grunt.transform.position.x - x, 2 * speed - 0.05f, 2 * speed + 0.05f);
        Assert.InRange(enemyX - enemy.transform.position.x, 2 * speed - 0.05f, 2 * speed + 0.05f);
        match.Clear();

        var stopped = match.Deploy(UnitType.Chipmunk, 0, -1f, 0);
        var guard = match.Deploy(UnitType.GuardMice, 1, -0.5f, 0);
        var turtle = match.Deploy(UnitType.Turtle, 0, -1f, 2);
        match.Deploy(UnitType.Grunt, 1, -0.5f, 2);
        match.game.Step(3f, 0.02f);
        Assert.True(stopped.transform.position.x < guard.transform.position.x, "the chipmunk stops at the guard");
        Assert.True(turtle.transform.position.x > -0.5f, "the turtle walks past the grunt that met it");
    }

    [Fact]
    public void StealthUnitsHideFromWhatTheySeeAndComeOutWhenItIsGone()
    {
        var kitten = match.Deploy(UnitType.Kittens, 0, -2f, 0);
        var enemy = match.Deploy(UnitType.Grunt, 1, -0.5f, 0);
        match.game.Step(0.8f, 0.02f);
        Assert.Equal(UnitStatus.Hiding, kitten.status);
        Assert.False(kitten.isVisible);
        Assert.DoesNotContain(kitten, enemy.visibleToMeList);
        Assert.Contains(enemy, kitten.visibleToMeList);
        enemy.Killed(false);
        match.game.Step(0.2f, 0.02f);
        Assert.NotEqual(UnitStatus.Hiding, kitten.status);
    }

    [Fact]
    public void DamageDependsOnTheCategoryAndLeavesItsEffects()
    {
        var building = match.Deploy(UnitType.Artillery, 1, 2f, 2);
        var guard = match.Deploy(UnitType.GuardMice, 1, 3f, 2);
        var door = match.Ship(1).GetUnitController(5);
        var target = match.Deploy(UnitType.Bear, 1, 4f, 2);
        var hit = new DamageData(10) { buildingDamage = 100, guardDamage = 50, doorDamage = 20 };
        var health = new[] { building, guard, door, target }.Select(u => u.health).ToArray();
        foreach (var unit in new[] { building, guard, door, target })
            unit.Damage(hit, 0, false);
        target.Damage(new DamageData(10), 0, true);
        target.Damage(new DamageData { freezeDuration = 2, confusedDuration = 1 }, 0, false);
        float facing = building.transform.TransformPoint(Vector3.right).x - building.transform.position.x;
        building.Damage(new DamageData { confusedDuration = 1 }, 0, false);
        match.game.Step(0.1f, 0.02f);
        // Confusion cycles the confused units' own attack ranges, not the others'.
        Assert.True(guard.GetComponentInChildren<AttackRangeController>().GetComponent<Collider2D>().enabled);
        // The artillery also loses health over its lifetime.
        Assert.InRange(building.health, health[0] - 100 - 5, health[0] - 100);
        Assert.Equal(health[1] - 50, guard.health);
        Assert.Equal(health[2] - 20, door.health);
        Assert.Equal(health[3] - 10 - 30, target.health);
        Assert.True(target.isFrozen);
        Assert.Equal(0, target.shipID);
        match.game.Step(1.2f, 0.02f);
        Assert.Equal(1, target.shipID);
        // A building switches sides without turning round, and faces the same way after.
        Assert.Equal(facing, building.transform.TransformPoint(Vector3.right).x - building.transform.position.x, 3);
        Assert.False(target.canMove);
        match.game.Step(1f, 0.02f);
        Assert.False(target.isFrozen);
    }
}

/// <summary>
/// A tie at the end of regulation goes to overtime, and the score ends the match at once.
/// </summary>
public class MatchEndTests
{
    [Fact]
    public void TieGoesToOvertimeAndTheScoreEndsIt()
    {
        using (var match = new LiveMatch()) {
            match.Deploy(UnitType.Grunt, 0, -4f, 0);
            match.game.StepUntil(() => match.state.status == MatchStatus.Overtime, GameConstants.MATCH_REGULATION_DURATION + 5, 0.1f);
            Assert.Contains("[UI] Canvas/Status: Overtime", match.game.Output);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UnitController>(), u => u.unitType == UnitType.Grunt);
            for (int i = 0; i < GameConstants.MATCH_MAX_SCORE; i++)
                match.state.BoardedShip(1);
            Assert.Equal(MatchStatus.Ended, match.state.status);
            match.game.Step(0.2f);
            Assert.Contains("[UI] Canvas/Status: You Lose!", match.game.Output);
            Assert.Contains("[Analytics] MatchComplete", match.game.Output);
            Assert.Contains("score0=0 score1=3", match.game.Output);
        }
    }
}
