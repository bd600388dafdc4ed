/*
 * Writes each message with a NetworkWriter, reads it back through a NetworkReader over those
 * bytes, and compares field by field. It covers UnitStateMsg's own Serialize and Deserialize, its
 * refusal of a target count the buffer cannot hold, and the GeneratedNetworkCode write and read
 * pairs for PlayerData, DeployData, PingData, MatchStateMsg and UnitStateMsg.
 */
using System;
using Unity;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// Job 6: what goes over the wire reads back as it was written.
/// </summary>
public class WireFormatTests
{
    /// <summary>
    /// Runs the write action on a fresh writer and returns a reader over the bytes it wrote, so
    /// each read starts at the first byte written.
    /// </summary>
    static NetworkReader Written(Action<NetworkWriter> write)
    {
        var writer = new NetworkWriter();
        write(writer);
        return new NetworkReader(writer.ToArray());
    }

    [Fact]
    public void UnitStateMsgReadsBackWhatItWrote()
    {
        var deploy = new UnitStateMsg {
            type = UnitStateMsg.MsgType.DeployCardUnit, playerID = 1, unitID = 42, matchTime = 3.5f, shipID = 1, x = -2.25f,
            laneID = 2, isFacingBase = true, health = 12, unitType = UnitType.Grunt, randomInts = new[] { 5, 999 },
            cardID = 3, newCardSortOrder = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 0 }
        };
        var read = new UnitStateMsg();
        read.Deserialize(Written(deploy.Serialize));
        // Scalars are checked as one tuple, while arrays are checked on their own, because tuple
        // equality would compare array references rather than their elements.
        Assert.Equal((deploy.type, deploy.playerID, deploy.unitID, deploy.matchTime, deploy.shipID, deploy.x, deploy.laneID, deploy.isFacingBase, deploy.health, deploy.unitType, deploy.cardID),
            (read.type, read.playerID, read.unitID, read.matchTime, read.shipID, read.x, read.laneID, read.isFacingBase, read.health, read.unitType, read.cardID));
        Assert.Equal(deploy.randomInts, read.randomInts);
        Assert.Equal(deploy.newCardSortOrder, read.newCardSortOrder);
        // targetIDs was never set on the deploy message, yet it must read back as an empty array,
        // not null, since Assert.Empty fails on null.
        Assert.Empty(read.targetIDs);

        // A BackStab message carries both a single target and a list, and both must read back.
        var attack = new UnitStateMsg { type = UnitStateMsg.MsgType.BackStab, unitID = 7, targetID = 9, targetIDs = new[] { 9, 11 } };
        read = new UnitStateMsg();
        read.Deserialize(Written(attack.Serialize));
        Assert.Equal(9, read.targetID);
        Assert.Equal(new[] { 9, 11 }, read.targetIDs);
    }

    [Fact]
    public void UnitStateMsgRefusesACountThatDoesNotFit()
    {
        // Count 3 asks for 12 bytes where only 8 follow, and -1 is negative; both must make
        // Deserialize throw IndexOutOfRangeException.
        foreach (int count in new[] { 3, -1 }) {
            var bytes = new NetworkWriter();
            new UnitStateMsg { type = UnitStateMsg.MsgType.Attack, targetIDs = new int[0] }.Serialize(bytes);
            var data = bytes.ToArray();
            // The Attack message ends with its target count: claim more ints than the 8 bytes added.
            BitConverter.GetBytes(count).CopyTo(data, data.Length - 4);
            // The 8 added zero bytes are room for exactly two ints, so count 3 runs one int past
            // the end.
            Array.Resize(ref data, data.Length + 8);
            Assert.Throws<IndexOutOfRangeException>(() => new UnitStateMsg().Deserialize(new NetworkReader(data)));
        }
    }

    [Fact]
    public void GeneratedCodeReadsBackWhatItWrote()
    {
        var player = new PlayerData {
            uuid = "p1", playerName = "Player 1",
            shipDatas = new[] { new ShipData { shipName = "Ship", cardDatas = new[] { new CardData { id = 4, unitType = UnitType.Bear, unitLevel = 2 } } } }
        };
        var p = GeneratedNetworkCode._ReadPlayerData_None(Written(w => GeneratedNetworkCode._WritePlayerData_None(w, player)));
        Assert.Equal(("p1", "Player 1", "Ship"), (p.uuid, p.playerName, p.shipDatas[0].shipName));
        // The nested card array is compared element by element, one level below the ship.
        Assert.Equal(player.shipDatas[0].cardDatas, p.shipDatas[0].cardDatas);

        var deploy = new DeployData { shipID = 1, playerID = 0, origMatchTime = 12.5f, cardID = 8, unitType = UnitType.Weasel, laneID = 2, newCardSortOrder = new[] { 8, 0, 1 }, pos2D = new Vector2(-3, 1.9f) };
        var d = GeneratedNetworkCode._ReadDeployData_None(Written(w => GeneratedNetworkCode._WriteDeployData_None(w, deploy)));
        Assert.Equal((1, 0, 12.5f, 8, UnitType.Weasel, 2, new Vector2(-3, 1.9f)), (d.shipID, d.playerID, d.origMatchTime, d.cardID, d.unitType, d.laneID, d.pos2D));
        Assert.Equal(deploy.newCardSortOrder, d.newCardSortOrder);

        var ping = new PingData { isFromServer = true, startTime = 1, receivedTime = 2, returnTime = 3 };
        var g = GeneratedNetworkCode._ReadPingData_None(Written(w => GeneratedNetworkCode._WritePingData_None(w, ping)));
        Assert.Equal((true, 1f, 2f, 3f), (g.isFromServer, g.startTime, g.receivedTime, g.returnTime));

        var state = new MatchStateMsg { type = 2, matchTime = 99.5f, playerID = 1, points = 3 };
        var s = GeneratedNetworkCode._ReadMatchStateMsg_None(Written(w => GeneratedNetworkCode._WriteMatchStateMsg_None(w, state)));
        // The cast turns type into an int, so the tuple can be compared with the literal 2.
        Assert.Equal((2, 99.5f, 1, 3), ((int)s.type, s.matchTime, s.playerID, s.points));

        // A targetID of -1 must survive the generated code as -1, and randomInts, left unset here,
        // must read back empty.
        var unit = new UnitStateMsg { type = UnitStateMsg.MsgType.Attack, playerID = 1, unitID = 300, matchTime = 7, targetID = -1, targetIDs = new[] { 21, 22 }, unitType = UnitType.Bomber };
        var u = GeneratedNetworkCode._ReadUnitStateMsg_None(Written(w => GeneratedNetworkCode._WriteUnitStateMsg_None(w, unit)));
        Assert.Equal((UnitStateMsg.MsgType.Attack, 1, 300, 7f, -1, UnitType.Bomber), (u.type, u.playerID, u.unitID, u.matchTime, u.targetID, u.unitType));
        Assert.Equal(unit.targetIDs, u.targetIDs);
        Assert.Empty(u.randomInts);
    }
}
