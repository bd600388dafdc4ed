/*
 * Records one match at a time as a scene singleton. StartRecording creates fresh replay data and
 * must come before any Add call or StopRecording, which otherwise find no data. StopRecording
 * writes everything as JSON named by the match ID.
 */
using UnityEngine;
using System.IO;

public class MatchPlaybackManager : MonoBehaviour {

    public static MatchPlaybackManager instance;
    MatchReplayData matchData;

	// Use this for initialization
	void Awake () {
        // A second instance destroys its own object, keeping the first.
        if (MatchPlaybackManager.instance != null)
        {
            Debug.LogError("Only one instance of MatchPlaybackManager should exist in the scene");
            DestroyImmediate(this.gameObject);

            return;
        }

        MatchPlaybackManager.instance = this;
    }

    /// <summary>
    /// Initialize a MatchReplayData object, to be stored in disk then 
    /// data will be stored when StopRecording is called
    /// </summary>
    /// <param name="matchId"></param>
	public void StartRecording(string matchId)
    {
        matchData = new MatchReplayData();
        matchData.matchID = matchId;
    }

    public void StopRecording()
    {
        string dataAsJson = JsonUtility.ToJson(matchData);

        string matchJsonFile = matchData.matchID + ".json";
        // Without a configured output directory the file is written relative to the working
        // directory.
        if (PlayfabServerSettings.Instance != null && !string.IsNullOrEmpty(PlayfabServerSettings.Instance.OutputFilesDirectory))
        {
            matchJsonFile = Path.Combine(PlayfabServerSettings.Instance.OutputFilesDirectory, matchData.matchID + ".json"); 
        }
        // Overwrites any earlier file for the same match ID.
        File.WriteAllText(matchJsonFile, dataAsJson);
    }

    public void AddUnitStateMessage(UnitStateMsg msg)
    {
        matchData.AddUnitState(msg);
    }

    public void AddMatchStateMessage(MatchStateMsg msg)
    {
        matchData.AddMatchState(msg);
    }
}
