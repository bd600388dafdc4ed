/*
 * Keeps one AnalyticsManager alive across scene loads and turns match, deck, unit-use and
 * connection results into Unity Analytics custom events with small named payloads. Other code
 * reaches it through the static instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{

	public static AnalyticsManager instance;

	void Awake()
	{
		// A second copy created by a later scene load destroys itself right away, so instance
		// keeps pointing at the first copy.
		if (instance != null)
		{
			DestroyImmediate(gameObject);
			Debug.Log("Only one instance of AnalyticsManager should exist");
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void SetUserID(string userId)
	{
		Analytics.SetUserId(userId);
	}

	public void StartMatch(float averageCost)
	{
		var data = new Dictionary<string, object>();
		data["deckCost"] = averageCost;
		Analytics.CustomEvent("MatchStart", data);
	}

	/// <summary>
	/// Each unit id becomes a key with the value 0, so a repeated id in the deck shows up only once
	/// in the event.
	/// </summary>
	public void UserDeck(string[] unitIds)
	{
		var data = new Dictionary<string, object>();
		for (int i = 0; i < unitIds.Length; i++)
		{
			data[unitIds[i]] = 0;
		}
		Analytics.CustomEvent("UserDeck", data);
	}

	public void CompleteMatch(float matchTime, int score0, int score1)
	{
		var data = new Dictionary<string, object>();
		data["matchTime"] = matchTime;
		data["score0"] = score0;
		data["score1"] = score1;
		Analytics.CustomEvent("MatchComplete", data);
	}

	public void MatchInComplete(float matchTime)
	{
		var data = new Dictionary<string, object>();
		data["matchTime"] = matchTime;
		Analytics.CustomEvent("MatchIncomplete", data);
	}

	public void UseUnitInMatch(string unit, int count)
	{
		var data = new Dictionary<string, object>();
		data["unit"] = unit;
		data["count"] = count;
		Analytics.CustomEvent("MatchUseUnit", data);
	}

	/// <summary>
	/// Connection events are sent only while a PlayFabClientManager instance exists; otherwise
	/// nothing is reported.
	/// </summary>
	public void ReportConnectFailure()
	{
		if (PlayFabClientManager.Instance != null)
		{
			Analytics.CustomEvent("ConnectFailure");
		}
	}

	public void ReportConnectSuccess()
	{
		if (PlayFabClientManager.Instance != null)
		{
			Analytics.CustomEvent("ConnectSuccess");
		}
	}
}
