using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using RespClasses;


public class GameNetworkManager : NetworkManager {

	[UnityEngine.Range(5,100)]
	public int frameRate =60;


	public const int MAX_TRY_COUNT=2;
	static GameNetworkManager _instance;

	public enum State:byte{
		NotListenning,
		Listenning,
		ReadyToAcceptPlayers,
	}

	public static GameNetworkManager instance { get { return _instance; } }
	public bool isClient { private set; get; }

	public bool isServer { private set; get; }

	[HideInInspector]
	State state;

	List<ClientStateInfo> clientInfos;
	private MatchStateController matchStateController;
	private int connectRetries = 0;


	void Awake(){
		if (_instance != null) {
			Debug.LogError ("Only one network manager is needed");
			DestroyImmediate (gameObject);
			return;
		}
		_instance = this;
		connectionConfig.IsAcksLong = true;
		connectionConfig.NetworkDropThreshold =95;

		clientInfos = new List<ClientStateInfo> ();
		matchStateController = FindObjectOfType<MatchStateController> ();

		//we manage the create player manually during playfab matches
		autoCreatePlayer = !PlayfabServerSettings.Instance.isPlayFabRun;
	}


	public override void OnServerAddPlayer (NetworkConnection conn, short playerControllerId)
	{
		Debug.Log ("GameNetworkManager.ServerAddPlayer()");
		matchStateController = FindObjectOfType<MatchStateController> ();
		if (matchStateController.status == MatchStatus.Ready) {
			if (!PlayfabServerSettings.Instance.isPlayFabRun) {
				AddPlayer (conn, playerControllerId);
			}
		} else {
			Debug.LogWarning ("GameNetworkManager.OnServerAddPlayer() match is not ready. " + matchStateController.status);
		}
	}

	void AddPlayer(NetworkConnection conn, short playerControllerId){
		var player = GameObject.Instantiate (playerPrefab);
		var playerController = player.GetComponent<PlayerController> ();
		Debug.Log ("GameNetworkManager.ServerAddPlayer() adding reservedIDs");
		playerController.id = matchStateController.nextPlayerID ();
		PlayerData playerData;
		if (PlayfabServerSettings.Instance.isPlayFabRun) {
			playerData = clientInfos.First (x => x.connection.connectionId == conn.connectionId).playerData;
		} else {
			var playerName = playerController.id == 0 ? "player0" : "player1";
			playerData = PlayerDataLoader.LoadPlayerData (playerName);
		} 
		player.GetComponent<PlayerController> ().playerData = playerData;
		NetworkServer.AddPlayerForConnection (conn, player, playerControllerId);
	}

	public string GetPlayerIDFromConnection(NetworkConnection conn){
		var clientInfo = clientInfos.FirstOrDefault (info => info.connection.connectionId == conn.connectionId);
		if(clientInfo!=null){
			return clientInfo.playFabId;
		}
		throw new System.InvalidOperationException ("PlayerID should not be null when player controller requests this");

	}

	public override void OnClientConnect(NetworkConnection conn){
		base.OnClientConnect (conn);
		connectRetries = 0;
		isClient = true;
		isServer = false;

		NetworkClient.allClients[0].RegisterHandler(50,(NetworkMessage netMsg)=>{
			string playFabID = netMsg.ReadMessage<StringMessage>().value;
			PlayFabClientManager.Instance.SetOtherPlayer(playFabID);
		});


		if(PlayFabClientManager.Instance!=null && PlayFabClientManager.Instance.isPlayFabMatch){
			AnalyticsManager.instance.ReportConnectSuccess();
			PlayFabClientManager.Instance.SendMatchMakingTicketToServer ();
		}
	}

	public override void OnStartServer() {
		isServer = true;
		isClient = false;
		Application.targetFrameRate = frameRate; // Must be done after server starts as it gets overwritten by unity
		Application.runInBackground = true;// Keep alive
		base.OnStartServer ();
		state = State.Listenning;
		if (!PlayfabServerSettings.Instance.isPlayFabRun) {
			state = State.ReadyToAcceptPlayers;
			return;
		}
		//message calling shutdown of GameLift server, taken only from a player whose ticket was redeemed
		NetworkServer.RegisterHandler(51,netMsg =>{
			if (clientInfos.Any (x => x.connection.connectionId == netMsg.conn.connectionId)) {
				Application.Quit();
			}
		});
		NetworkServer.RegisterHandler (49, netMsg => {
			var playfabRequest = netMsg.ReadMessage<PlayFabTicketRequest> ();
			StartCoroutine (CheckPlayFabMMTicket (playfabRequest.ticket,playfabRequest.playFabId,netMsg.conn));
		});
		state = State.ReadyToAcceptPlayers;
	}
	public override void OnStopServer() {
		isServer = false;
		isClient = false;
		base.OnStopServer ();
		state = State.NotListenning;
		if (!PlayfabServerSettings.Instance.isPlayFabRun) {
			return;
		}
	}

	IEnumerator CheckPlayFabMMTicket(string ticket,string playFabId,NetworkConnection con){
		var res = PlayFabGameServerManager.Instance.AddPlayer (ticket,0, null);
		yield return res.Wait ();
		if(res.success){
			PlayFabGameServerManager.Instance.LoadPlayerFromPlayfab (playFabId,playerData => {
				clientInfos.Add(new ClientStateInfo{connection = con,playFabId = playFabId,playerData = playerData});
				AddPlayer(con,0);
				SendPlayFabIdOfPlayersToEachOther();
			}, err => {
				Debug.LogError(err);
			});
		}
	}

	void SendPlayFabIdOfPlayersToEachOther(){
		if (clientInfos.Count == GameConstants.PLAYERS_PER_MATCH) {
			clientInfos [0].connection.Send (50, new StringMessage { value = clientInfos [1].playFabId });
			clientInfos [1].connection.Send (50, new StringMessage { value = clientInfos [0].playFabId });
		}
	}

	public IEnumerator RemovePlayersFromPlayFabAndReset(){
		var results = new List<Result> ();
		foreach (var player in clientInfos) {
			if (player != null) {
				results.Add (PlayFabGameServerManager.Instance.RemovePlayer (player.playFabId,0, null));
			}
		}
		if (results.Count > 0) {
			foreach (var result in results) {
				yield return result.Wait ();
			}
			if(results.Any(x=> !x.success)){
				Debug.LogError ("Could not remove players from playfab so am committing suicide with the hope of a fix with a newly born process");
				Application.Quit ();
			}
		}
		clientInfos.Clear ();
	}

	public override void OnServerDisconnect(NetworkConnection conn){
		base.OnServerDisconnect (conn);
		var player = clientInfos.FirstOrDefault (x=>x.connection.connectionId == conn.connectionId);
		if (player != null) {
			clientInfos.Remove (player);
		}
		if (matchStateController.status == MatchStatus.Ready) {
			StartCoroutine(FindObjectOfType<MatchSceneController> ().InitiateResetServer ());
		}
	}

	public override void OnClientDisconnect(NetworkConnection conn){
		if (!isClient) { //For some reason, Unet first says true and then says false to this call if the connection failed for any reason
			Debug.LogError ("FailedToConnect");
			AnalyticsManager.instance.ReportConnectFailure (); //These errors are stored in coming back screen's label to be reported to the server
			if (connectRetries < MAX_TRY_COUNT) {
				++connectRetries;
				StartClient ();
			} else {
				SceneManager.LoadScene ("DeckSelection");
			}
		} else {
			if (PlayFabClientManager.Instance != null && matchStateController.status != MatchStatus.Ended) {
				AnalyticsManager.instance.MatchInComplete (matchStateController.matchTime);
			} 
		}
		isClient = false;
		isServer = false;
		base.OnClientDisconnect (conn);
	}

	public override void OnStopClient(){
		isServer = false;
		isClient = false;
		base.OnStopClient ();
	}


	#if UNITY_EDITOR
	[MenuItem("Tools/PlayFab/SetServerBuild = True",priority = 103)] //103 = Should appear higher than "Tools/PlayFab/ServerBuildToggle"
	public static void SetServerBuildToTrue(){
		PlayfabServerSettings.Instance.isPlayFabServerBuild = true;
	}
	[MenuItem("Tools/PlayFab/SetServerBuild = False",priority = 103)]
	public static void SetServerBuildToFalse(){
		PlayfabServerSettings.Instance.isPlayFabServerBuild = false;
	}
	#endif

	#region Structs
	public class ClientStateInfo{
		public NetworkConnection connection;
		public string playFabId;
		public PlayerData playerData;
	}
	#endregion

}
