using UnityEngine;
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ServerModels;
using RespClasses;

/// <summary>
/// The game server's side of PlayFab: redeems the players' matchmaker tickets, reads their hands and
/// tells the matchmaker when they leave. Works only in a PlayFab run. The lobby it serves is
/// "ServerHostDomain:ServerHostPort", the id the matchmaker gives the lobby of that server.
/// </summary>
public class PlayFabGameServerManager : MonoBehaviour {

	public static PlayFabGameServerManager Instance;

	void Awake () {
		if (Instance != null) {
			Debug.LogError ("Only one instance of PlayFabGameServerManager should exist in the scene, the object " + name + " is being destroyed");
			DestroyImmediate (gameObject);
			return;
		}
		Instance = this;
	}

	string LobbyId {
		get { return PlayfabServerSettings.Instance.ServerHostDomain + ":" + PlayfabServerSettings.Instance.ServerHostPort; }
	}

	/// <summary>
	/// Redeems a player's matchmaker ticket. success is false for a refused ticket (not issued for
	/// this lobby, or already redeemed) and after retry + 1 failed calls.
	/// </summary>
	public Result AddPlayer (string ticket, int retry, Action<bool> callback) {
		return Call ("AddPlayer()", retry, callback, (onAnswer, onError) => {
			var request = new RedeemMatchmakerTicketRequest { Ticket = ticket, LobbyId = LobbyId };
			PlayFabServerAPI.RedeemMatchmakerTicket (request, response => {
				if (response.TicketIsValid) {
					Debug.Log ("PlayFabGameServerManager.AddPlayer() ticket redeemed for player " + response.UserInfo.PlayFabId);
				} else {
					Debug.LogWarning ("PlayFabGameServerManager.AddPlayer() ticket refused: " + response.Error);
				}
				onAnswer (response.TicketIsValid);
			}, onError);
		});
	}

	/// <summary>
	/// Tells the matchmaker that the player left this server's lobby.
	/// </summary>
	public Result RemovePlayer (string playFabId, int retry, Action<bool> callback) {
		return Call ("RemovePlayer()", retry, callback, (onAnswer, onError) => {
			var request = new NotifyMatchmakerPlayerLeftRequest { LobbyId = LobbyId, PlayFabId = playFabId };
			PlayFabServerAPI.NotifyMatchmakerPlayerLeft (request, response => {
				Debug.Log ("PlayFabGameServerManager.RemovePlayer() player " + playFabId + " is now " + response.PlayerState);
				onAnswer (true);
			}, onError);
		});
	}

	/// <summary>
	/// Reads the hand the player saved. A player without one gets the default deck of
	/// PlayerDataLoader ("player0", the full nine-card deck). Either way uuid and playerName are the
	/// PlayFab id.
	/// </summary>
	public void LoadPlayerFromPlayfab (string playFabId, Action<PlayerData> onLoaded, Action<string> onError) {
		if (!IsPlayFabRun ("LoadPlayerFromPlayfab()")) {
			onError ("PlayFabGameServerManager.LoadPlayerFromPlayfab() this is not a PlayFab run");
			return;
		}
		var request = new GetUserDataRequest { PlayFabId = playFabId, Keys = new List<string> { PlayFabConstants.HAND_DATA_KEY } };
		PlayFabServerAPI.GetUserData (request, response => {
			UserDataRecord record;
			PlayerData playerData;
			if (response.Data.TryGetValue (PlayFabConstants.HAND_DATA_KEY, out record)) {
				try {
					playerData = JsonUtility.FromJson<PlayerData> (record.Value);
				} catch (Exception e) {
					onError ("PlayFabGameServerManager.LoadPlayerFromPlayfab() the hand of " + playFabId + " is not valid: " + e.Message);
					return;
				}
			} else {
				Debug.LogWarning ("PlayFabGameServerManager.LoadPlayerFromPlayfab() player " + playFabId + " has no saved hand, using the default deck");
				playerData = PlayerDataLoader.LoadPlayerData ("player0");
			}
			playerData.uuid = playFabId;
			playerData.playerName = playFabId;
			Debug.Log ("PlayFabGameServerManager.LoadPlayerFromPlayfab() loaded player " + playFabId);
			onLoaded (playerData);
		}, error => onError (error.GenerateErrorReport ()));
	}

	/// <summary>
	/// Runs a server call, again after an error up to retry times. The result (and the callback, if
	/// any) gets whether the call answered success.
	/// </summary>
	Result Call (string caller, int retry, Action<bool> callback, Action<Action<bool>, Action<PlayFabError>> serverCall) {
		var result = new Result ();
		if (!IsPlayFabRun (caller)) {
			Complete (result, false, callback);
			return result;
		}
		Attempt (caller, retry, callback, serverCall, result);
		return result;
	}

	void Attempt (string caller, int retry, Action<bool> callback, Action<Action<bool>, Action<PlayFabError>> serverCall, Result result) {
		serverCall (success => Complete (result, success, callback), error => {
			if (retry > 0) {
				Debug.LogWarning ("PlayFabGameServerManager." + caller + " " + error.GenerateErrorReport () + ", retrying");
				Attempt (caller, retry - 1, callback, serverCall, result);
			} else {
				Debug.LogError ("PlayFabGameServerManager." + caller + " " + error.GenerateErrorReport ());
				Complete (result, false, callback);
			}
		});
	}

	static void Complete (Result result, bool success, Action<bool> callback) {
		result.Complete (success);
		if (callback != null) {
			callback (success);
		}
	}

	static bool IsPlayFabRun (string caller) {
		if (PlayfabServerSettings.Instance != null && PlayfabServerSettings.Instance.isPlayFabRun) {
			return true;
		}
		Debug.LogError ("PlayFabGameServerManager." + caller + " works only when the server was started by PlayFab");
		return false;
	}
}
