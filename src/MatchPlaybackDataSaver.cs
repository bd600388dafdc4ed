/*
 * Holds one match replay for JsonUtility: a match ID, a start time, two player slots and the
 * recorded lists of unit-state and match-state messages, which the Add methods append to in call
 * order. MatchPlaybackDataLoader reads "<matchId>.json" and parses it back into the same shape.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

[System.Serializable]
public class MatchReplayData
{
    public string matchID;
    public long matchStartTime;

    public MatchPlayerData[] players;

    public MatchRecordedData replayData;

    public MatchReplayData() {

        replayData = new MatchRecordedData();

        // Sized for exactly two players.
        players = new MatchPlayerData[2];
    }

    public void AddUnitState(UnitStateMsg msg)
    {
        replayData.unitStateMsgs.Add(msg);
    }

    public void AddMatchState(MatchStateMsg msg)
    {
        replayData.matchStateMsgs.Add(msg);
    }
}

[System.Serializable]
public class MatchRecordedData {

    public List<UnitStateMsg> unitStateMsgs;
    public List<MatchStateMsg> matchStateMsgs;

    public MatchRecordedData() {

        unitStateMsgs = new List<UnitStateMsg>();
        matchStateMsgs = new List<MatchStateMsg>();
    }
}

public static class MatchPlaybackDataLoader
{
    public static MatchReplayData LoadData(string matchId)
    {
        // The path is only the match ID plus ".json", so it resolves against the current working
        // directory.
        string matchDataAsJson = File.ReadAllText(matchId+".json");
        var matchData = JsonUtility.FromJson<MatchReplayData>(matchDataAsJson);
        return matchData;
    }
}
