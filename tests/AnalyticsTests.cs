using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Job 8: analytics events at the points the code reports them: the user id at login and each
/// failed connect to the match server.
/// </summary>
public class AnalyticsTests
{
    [Fact]
    public void LoginAndFailedConnectsAreReported()
    {
        int noServer = Scratch.FreePort();
        var options = new Options { scene = "DeckSelection", mode = BuildMode.Client, deviceId = "bob", matchmakerHost = "localhost", matchmakerPort = noServer };
        using (var game = new InProcessGame(options)) {
            game.Step(0.5f);
            Assert.Contains("[Analytics] SetUserId userId=" + PlayFabClientManager.Instance.playFabId, game.Output);
            EventSystem.Click(GameObject.Find("Play"));
            game.StepUntil(() => game.Output.Split('\n').Count(l => l.StartsWith("[Analytics] ConnectFailure")) == 1 + GameNetworkManager.MAX_TRY_COUNT, 20);
            Assert.DoesNotContain("[Analytics] ConnectSuccess", game.Output);
        }
    }
}
