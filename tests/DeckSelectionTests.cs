using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Jobs 1 and 8: the deck screen pages, shows a card's info, takes a card into the hand, and Play
/// saves the hand, matchmakes and opens the match; the saved hand comes back on the next visit.
/// Analytics reports the user id at login and each failed connect to the match server.
/// </summary>
public class DeckSelectionTests
{
    static UnitType[] Types(string parent)
    {
        return GameObject.Find(parent).GetComponentsInChildren<UICardDataHolder>().Select(h => h.data.unitType).ToArray();
    }

    [Fact]
    public void DeckScreenPagesShowsInfoBuildsTheHandAndPlays()
    {
        int noServer = Scratch.FreePort();
        var options = new Options { scene = "DeckSelection", mode = BuildMode.Client, deviceId = "alice", matchmakerHost = "localhost", matchmakerPort = noServer, port = noServer };
        using (var game = new InProcessGame(options)) {
            game.Step(0.5f);
            Assert.Contains("[Analytics] SetUserId userId=" + PlayFabClientManager.Instance.playFabId, game.Output);
            var firstPage = Types("Grid");
            Assert.Equal(10, firstPage.Length);
            // No hand saved yet: the default hand is the first nine cards.
            Assert.Equal(firstPage.Take(9), Types("Hand"));
            Assert.Contains("[UI] Canvas/Message/Text: Loading...", game.Output);

            Input.PressKey(KeyCode.RightArrow);
            game.Step(0.2f);
            var secondPage = Types("Grid");
            Assert.Equal(10, secondPage.Length);
            Assert.Empty(secondPage.Intersect(firstPage));
            EventSystem.Click(GameObject.Find("PrevPage"));
            game.Step(0.2f);
            Assert.Equal(firstPage, Types("Grid"));

            var cards = GameObject.Find("Grid").GetComponentsInChildren<UICardDataHolder>();
            EventSystem.Tap(cards[0].gameObject);
            game.Step(0.1f);
            Assert.Contains("[UI] CardInfo(Clone)/Title: " + DataLoader.LoadUnitData(firstPage[0]).name, game.Output);
            EventSystem.Click(GameObject.Find("CardInfo(Clone)/Close"));
            game.Step(0.1f);
            Assert.Null(GameObject.Find("CardInfo(Clone)"));

            var hand = GameObject.Find("Hand").GetComponentsInChildren<UICardDataHolder>();
            EventSystem.Drag(cards[9].gameObject, hand[3].gameObject);
            game.Step(0.6f);
            Assert.Equal(firstPage[9], hand[3].data.unitType);

            EventSystem.Click(GameObject.Find("Play"));
            game.StepUntil(() => Object.FindObjectOfType<MatchSceneController>() != null, 2);
            Assert.True(PlayFabClientManager.Instance.isPlayFabMatch);

            // Nobody serves the match: after its retries the client goes back to the deck screen,
            // which loads the saved hand.
            game.StepUntil(() => GameObject.Find("Hand") != null && GameObject.Find("Hand").transform.childCount == 9 && GameObject.Find("Hand").GetComponentsInChildren<UICardDataHolder>()[0].data != null, 20);
            game.Step(0.5f);
            Assert.Equal(firstPage[9], Types("Hand")[3]);
            Assert.Equal(1 + GameNetworkManager.MAX_TRY_COUNT, game.Output.Split('\n').Count(l => l.StartsWith("[Analytics] ConnectFailure")));
            Assert.DoesNotContain("[Analytics] ConnectSuccess", game.Output);
        }
    }
}
