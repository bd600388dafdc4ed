using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The client's side of PlayFab: logs in with this device's id, loads and saves the hand, finds a
/// match and hands its ticket to the game server. One instance survives scene loads, so the match
/// scene still knows the match that was found.
/// </summary>
public class PlayFabClientManager : MonoBehaviour {

	public static PlayFabClientManager Instance;

	public bool isPlayFabMatch;
	public string matchMakingHost;
	public int matchMakingPort;

	public string playFabId { get; private set; }
	// The opponent in the current match, told by the server (message 50).
	public string otherPlayFabId { get; private set; }

	string matchMakingTicket;
	string lobbyId;

	void Awake () {
		// A later copy destroys itself at once, so the first instance stays the one in use.
		if (Instance != null) {
			DestroyImmediate (gameObject);
			Debug.Log ("Only one instance of PlayFabClientManager should exist");
		} else {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		}
	}

	/// <summary>
	/// Logs in with SystemInfo.deviceUniqueIdentifier unless already logged in.
	/// </summary>
	void Login (Action onLoggedIn, Action<string> onError) {
		if (playFabId != null) {
			onLoggedIn ();
			return;
		}
		var request = new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier };
		PlayFabClientAPI.LoginWithCustomID (request, result => {
			playFabId = result.PlayFabId;
			Debug.Log ("PlayFabClientManager.Login() logged in as " + playFabId);
			if (AnalyticsManager.instance != null) {
				AnalyticsManager.instance.SetUserID (playFabId);
			}
			onLoggedIn ();
		}, error => onError (error.GenerateErrorReport ()));
	}

	/// <summary>
	/// Reads the saved hand: onLoaded with it, onNoHand if none was saved yet, onError if the
	/// login or the read failed.
	/// </summary>
	public void LoadHand (Action<PlayerData> onLoaded, Action onNoHand, Action<string> onError) {
		Login (() => {
			var request = new GetUserDataRequest { Keys = new List<string> { PlayFabConstants.HAND_DATA_KEY } };
			PlayFabClientAPI.GetUserData (request, result => {
				UserDataRecord record;
				if (!result.Data.TryGetValue (PlayFabConstants.HAND_DATA_KEY, out record)) {
					Debug.Log ("PlayFabClientManager.LoadHand() no hand saved yet");
					onNoHand ();
					return;
				}
				PlayerData playerData;
				try {
					playerData = JsonUtility.FromJson<PlayerData> (record.Value);
				} catch (Exception e) {
					onError ("PlayFabClientManager.LoadHand() the saved hand is not valid: " + e.Message);
					return;
				}
				onLoaded (playerData);
			}, error => onError (error.GenerateErrorReport ()));
		}, onError);
	}

	public void SaveHand (CardData[] cards, Action onSaved, Action<string> onError) {
		Login (() => {
			string json = PlayerDataLoader.CreatePlayerDataForPlayfabStorage (cards, playFabId, playFabId);
			var request = new UpdateUserDataRequest { Data = new Dictionary<string, string> { { PlayFabConstants.HAND_DATA_KEY, json } } };
			PlayFabClientAPI.UpdateUserData (request, result => {
				Debug.Log ("PlayFabClientManager.SaveHand() saved, data version " + result.DataVersion);
				onSaved ();
			}, error => onError (error.GenerateErrorReport ()));
		}, onError);
	}

	/// <summary>
	/// Asks the matchmaker for a game server. On success this is a PlayFab match: the match scene
	/// connects to matchMakingHost:matchMakingPort and sends the ticket once connected.
	/// </summary>
	public void MatchMake (Action<string, int, string, string> onFound, Action<string> onError) {
		Login (() => {
			var request = new MatchmakeRequest {
				BuildVersion = PlayFabConstants.BUILD_VERSION,
				GameMode = PlayFabConstants.GAME_MODE,
				Region = PlayFabConstants.region
			};
			PlayFabClientAPI.Matchmake (request, result => {
				isPlayFabMatch = true;
				matchMakingHost = result.ServerHostname;
				matchMakingPort = result.ServerPort;
				matchMakingTicket = result.Ticket;
				lobbyId = result.LobbyID;
				Debug.Log ("PlayFabClientManager.MatchMake() found server " + matchMakingHost + ":" + matchMakingPort + " lobby " + lobbyId);
				onFound (matchMakingHost, matchMakingPort, matchMakingTicket, lobbyId);
			}, error => onError (error.GenerateErrorReport ()));
		}, onError);
	}

	/// <summary>
	/// Message 49 on the client's connection: the server redeems the ticket before it adds the player.
	/// </summary>
	public void SendMatchMakingTicketToServer () {
		Debug.Log ("PlayFabClientManager.SendMatchMakingTicketToServer() for lobby " + lobbyId);
		NetworkClient.allClients [0].Send (49, new PlayFabTicketRequest { ticket = matchMakingTicket, playFabId = playFabId });
	}

	public void SetOtherPlayer (string playFabId) {
		otherPlayFabId = playFabId;
		Debug.Log ("PlayFabClientManager.SetOtherPlayer() playing against " + otherPlayFabId);
	}
}
