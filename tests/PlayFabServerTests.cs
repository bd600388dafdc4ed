using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Xunit;

/// <summary>
/// Job 4: a server started by PlayFab. Players come from the deck screen through the matchmaker;
/// the server redeems their tickets, plays them with their saved hands, exchanges their ids, writes
/// its files to the output folder, removes them at the reset, refuses a forged ticket and shuts
/// down on message 51 from a ticket holder only.
/// </summary>
public class PlayFabServerTests
{
    // Bob presses Play on the deck screen and then plays no card, staying until the server resets.
    static string IdleScript(string folder)
    {
        var script = Path.Combine(folder, "..", "bob.txt");
        File.WriteAllText(script, "3 click Canvas/Play\n");
        return script;
    }

    [Fact]
    public void PlayFabRunServesTicketHoldersOnly()
    {
        int port = Scratch.FreePort();
        string playFab = Scratch.Folder("playfab");
        string output = Scratch.Folder("output");
        using (var server = new PlayerProcess("server", "--scene", "MatchScene", "--mode", "Offline", "--port", port.ToString(), "--playfab-dir", playFab, "--speed", "10", "--duration", "400",
            "-ServerHostDomain", "localhost", "-ServerHostPort", port.ToString(), "-OutputFilesDirectory", output))
        {
            server.WaitFor("server started");
            using var alice = new PlayerProcess("alice", "--mode", "Client", "--device-id", "alice", "--playfab-dir", playFab, "--matchmaker", "localhost:" + port, "--speed", "10", "--duration", "260", "--input", Examples.Script("playfab-client.txt"));
            using var bob = new PlayerProcess("bob", "--mode", "Client", "--device-id", "bob", "--playfab-dir", playFab, "--matchmaker", "localhost:" + port, "--speed", "10", "--duration", "260", "--input", IdleScript(output));
            string aliceId = alice.WaitFor("logged in as").Split(' ').Last();
            string bobId = bob.WaitFor("logged in as").Split(' ').Last();
            server.WaitFor("ticket redeemed for player " + aliceId);
            server.WaitFor("ticket redeemed for player " + bobId);
            alice.WaitFor("playing against " + bobId);
            bob.WaitFor("playing against " + aliceId);
            foreach (var player in new[] { alice, bob }) {
                player.WaitFor("[Analytics] ConnectSuccess");
                player.WaitFor("[Analytics] UserDeck");
                player.WaitFor("[Analytics] MatchStart");
            }
            // The players play with the hands they saved: their ships carry their PlayFab names.
            alice.WaitFor("[UI] Canvas/PlayerName0: " + aliceId);
            server.WaitFor("EndMatch()", 120);
            // Alice pressed the finish button and left; Bob is still there when the server resets.
            server.WaitFor("player " + bobId + " is now Participated", 60);
            server.WaitFor("Resetting Server...");
            Assert.True(File.Exists(Path.Combine(output, "log.txt")));
            Assert.Single(Directory.GetFiles(output, "match-*.json"));

            // A forged ticket gets no player, and its holder cannot end the server; message 51 from
            // a player whose ticket was redeemed does.
            EngineHost.Reset();
            var client = new NetworkClient();
            client.Connect("localhost", port);
            for (int i = 0; i < 200 && !client.isConnected; i++) {
                EngineHost.Step(0.05f);
                System.Threading.Thread.Sleep(10);
            }
            client.Send(49, new PlayFabTicketRequest { ticket = "forged", playFabId = aliceId });
            server.WaitFor("ticket refused");
            client.Send(51, new IntegerMessage(0));
            for (int i = 0; i < 20; i++)
                EngineHost.Step(0.05f);
            Assert.False(server.WaitForExit(2), "message 51 from a forged ticket's holder is ignored");
            PlayFab.PlayFabSettings.LocalStoreDirectory = playFab;
            PlayFab.PlayFabSettings.MatchmakerPort = port;
            string carolId = null, ticket = null;
            PlayFab.PlayFabClientAPI.LoginWithCustomID(new PlayFab.ClientModels.LoginWithCustomIDRequest { CustomId = "carol" }, r => carolId = r.PlayFabId, e => Assert.Fail(e.ErrorMessage));
            PlayFab.PlayFabClientAPI.Matchmake(new PlayFab.ClientModels.MatchmakeRequest { BuildVersion = PlayFabConstants.BUILD_VERSION, GameMode = PlayFabConstants.GAME_MODE, Region = PlayFabConstants.region }, r => ticket = r.Ticket, e => Assert.Fail(e.ErrorMessage));
            client.Send(49, new PlayFabTicketRequest { ticket = ticket, playFabId = carolId });
            server.WaitFor("loaded player " + carolId);
            client.Send(51, new IntegerMessage(0));
            for (int i = 0; i < 20; i++)
                EngineHost.Step(0.05f);
            Assert.True(server.WaitForExit(20), "the server quits on message 51");
            Assert.Equal(3, server.Lines.Count(l => l.Contains("ticket redeemed")));
            client.Shutdown();
            EngineHost.Reset();
        }
    }
}
