using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Where the examples are: the README's input scripts drive the players.
/// </summary>
static class Examples
{
    public static string Script(string name)
    {
        var dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "player", "examples")))
            dir = Path.GetDirectoryName(dir);
        return Path.Combine(dir, "player", "examples", name);
    }
}

/// <summary>
/// Job 2: a match on a host, with the second player joining as a client, from seating to the
/// finish button.
/// </summary>
public class HostMatchTests
{
    [Fact]
    public void HostAndClientPlayAMatchToItsEnd()
    {
        string port = Scratch.FreePort().ToString();
        string playFab = Scratch.Folder("playfab");
        using (var host = new PlayerProcess("host", "--scene", "MatchScene", "--mode", "Host", "--port", port, "--playfab-dir", playFab, "--speed", "10", "--duration", "260", "--input", Examples.Script("match.txt")))
        {
            // As a user starts the host before its client: the host's player takes the first seat.
            host.WaitFor("[UI] Canvas/PlayerName0: Player 0");
            using var client = new PlayerProcess("client", "--scene", "MatchScene", "--mode", "Client", "--port", port, "--playfab-dir", playFab, "--speed", "10", "--duration", "260", "--input", Examples.Script("idle.txt"));
            host.WaitFor("[UI] Canvas/Status: You Win!", 90);
            client.WaitFor("[UI] Canvas/Status: You Lose!", 30);
            host.WaitFor("[UI] Canvas/Message/Text: Loading...", 30);

            var h = host.Output;
            // Seats and readiness: both players on the host's two ships, all six reports.
            Assert.Contains("[UI] Canvas/PlayerName0: Player 0", h);
            Assert.Contains("[UI] Canvas/PlayerName1: Player 1", h);
            Assert.Contains("ready: 6/6", h);
            Assert.Contains("MeasureRTTCallback() player: 1", h);
            // Cards dragged onto a lane; units that see, fight and die; a door and its guard.
            Assert.Contains("CardController.DropCard() deploying card:", h);
            Assert.Contains("TO VISIBLE TO ME LIST", h);
            Assert.Contains("is ATTACKING", h);
            Assert.Matches(@"Door\(1:\d+\) is Killed", h);
            Assert.Matches(@"GuardMice\(1:\d+\)", h);
            Assert.Contains("[UI] Canvas/Score0: 3", h);
            Assert.Contains("[Analytics] MatchComplete", h);
            Assert.Contains("[Analytics] MatchUseUnit", h);

            // The client sees its own ship as ship 0 and the host's units move across its board.
            var c = client.Output;
            Assert.Contains("[UI] Canvas/PlayerName0: Player 1", c);
            Assert.Contains("[UI] Canvas/Status: Regulation", c);
            Assert.Contains("ProcessUnitStateChange: DeployCardUnit", c);
            Assert.Contains("[UI] Canvas/Score1: 3", c);
        }
    }
}

/// <summary>
/// Jobs 3 and 5: a dedicated server with two clients; the server records the match, writes the
/// replay and resets for the next two players.
/// </summary>
public class DedicatedServerTests : IClassFixture<DedicatedServerTests.Run>
{
    public class Run : IDisposable
    {
        public readonly PlayerProcess server, winner, loser;

        public Run()
        {
            string port = Scratch.FreePort().ToString();
            string playFab = Scratch.Folder("playfab");
            server = new PlayerProcess("server", "--scene", "MatchScene", "--mode", "Offline", "--port", port, "--playfab-dir", playFab, "--speed", "10", "--duration", "400");
            server.WaitFor("server started");
            winner = new PlayerProcess("winner", "--scene", "MatchScene", "--mode", "Client", "--port", port, "--playfab-dir", playFab, "--speed", "10", "--duration", "260", "--input", Examples.Script("match.txt"));
            loser = new PlayerProcess("loser", "--scene", "MatchScene", "--mode", "Client", "--port", port, "--playfab-dir", playFab, "--speed", "10", "--duration", "260", "--input", Examples.Script("idle.txt"));
            server.WaitFor("Resetting Server...", 120);
        }

        public void Dispose()
        {
            server.Dispose();
            winner.Dispose();
            loser.Dispose();
        }
    }

    readonly Run run;

    public DedicatedServerTests(Run _run)
    {
        run = _run;
    }

    [Fact]
    public void ServerPlaysTheMatchAndResets()
    {
        run.winner.WaitFor("[UI] Canvas/Status: You Win!");
        run.loser.WaitFor("[UI] Canvas/Status: You Lose!");
        run.server.WaitFor("[Analytics] MatchComplete");
        // After the reset the server is ready for the next match.
        var afterReset = run.server.Lines.SkipWhile(l => !l.Contains("Resetting Server...")).ToArray();
        Assert.Contains("[UI] Canvas/Status: Waiting for players", afterReset);
        Assert.Contains(afterReset, l => l.StartsWith("[UI] Canvas/Score") && l.EndsWith(": 0"));
    }

    [Fact]
    public void ReplayIsWrittenAndReadBack()
    {
        string matchId = run.server.WaitFor("Starting match").Split(' ').SkipWhile(w => w != "match").ElementAt(1);
        var replay = MatchPlaybackDataLoader.LoadData(Path.Combine(run.server.Folder, matchId));
        Assert.Equal(matchId, replay.matchID);
        var units = replay.replayData.unitStateMsgs;
        Assert.Equal(6, units.Count(m => m.type == UnitStateMsg.MsgType.DeployUnit && m.unitType == UnitType.Door && m.matchTime < 0));
        Assert.Contains(units, m => m.type == UnitStateMsg.MsgType.DeployCardUnit);
        Assert.Contains(units, m => m.type == UnitStateMsg.MsgType.Attack && m.targetIDs.Length > 0);
        Assert.Contains(replay.replayData.matchStateMsgs, m => m.type == MatchStateController.MATCH_STATE_ENDED);
    }
}
