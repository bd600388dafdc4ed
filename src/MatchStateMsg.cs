/*
 * Serializable record of one match event: type, time, player and points.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class MatchStateMsg
{
    public short type;
    public float matchTime;
    public int playerID;
    public int points;
}
