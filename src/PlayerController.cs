/*
 * Runs one player's networked object on Unity's UNet layer. The server syncs a player id and a
 * PlayerData record to clients. When the object starts on the server or on a client, it reports
 * readiness slots to the match state controller, and the owning client sends turn completions and
 * card deployments to the server as commands. A PingData travels back and forth between an RPC and
 * a command, and each hop stamps a time, so round-trip time can be measured from either side. Each
 * Call wrapper either runs its command in place on the host or serializes it under a hash that the
 * static constructor registers with an Invoke handler for the receiving side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

/// <summary>
/// Sends on channel 1 at most every 0.1 seconds; GetNetworkChannel returns the same channel, so the
/// two must stay in step.
/// </summary>
[NetworkSettings(channel = 1, sendInterval = 0.1f)]
public class PlayerController : NetworkBehaviour 
{
    //********************
    // Variables 
    //********************
    
    // Public //
    public PingData lastServerPing;

    //Properties
    public ShipController shipController {
        get; protected set;
    }
    
    /// <summary>
    /// Reads the synced field directly but writes through Networkdata, which sets dirty bit 2 so
    /// the change is sent; assigning data directly would skip syncing.
    /// </summary>
    public PlayerData playerData {
        get {
            return data;
        } set {
            Networkdata = value;
        }
    }

    public float lastClientRTT {
        get; protected set;
    }
    
    /// <summary>
    /// The id is held as a one-element synced list so it replicates; it reads -1 until the server
    /// sets it or the list arrives. Setting it clears the list and then adds the value.
    /// </summary>
    public int id {
        get {
            return (idList.Count == 0) ? -1 : idList[0];
        } set {
            idList.Clear();
            idList.Add(value);
        }
    }
    
    
    // Private //
	private GameNetworkManager networkManager;
    private MatchSceneController matchSceneController; 
    private NetworkClient networkClient;
    
    /// <summary>
    /// The list is bound to this behaviour in Awake under kListidList, which OnSerialize and
    /// OnDeserialize treat as dirty bit 1.
    /// </summary>
    private SyncListInt idList = new SyncListInt();
    [SyncVar] public PlayerData data;

    /// <summary>
    /// The message hashes are assigned in the static constructor; sender and receiver look handlers
    /// up by them, so both builds must agree.
    /// </summary>
    private static int kListidList;
    private static int kRpcRpcNetworkPing;
    private static int kCmdCmdNetworkPing;
    private static int kCmdCmdCompleteTurn;
    private static int kCmdCmdDeployCard;


    //********************
    // Functions
    //********************
    
    void Awake() {
        networkManager = FindObjectOfType<GameNetworkManager>();
        
        // Binds the list to this behaviour so that its change messages are routed under the
        // registered hash; the static constructor has already run by then.
        idList.InitializeBehaviour(this, PlayerController.kListidList);
    }

    void Start() {
        // A host is both server and client, so it takes only the server branch and never sends the
        // client ready message.
        if (isServer == true) {
            StartServer();
        } else if (isClient == true) {
            StartClient();
        }
    }

    public override void OnStartLocalPlayer()
    {
        if (PlayFabClientManager.Instance != null && PlayFabClientManager.Instance.isPlayFabMatch)
        {
            base.OnStartLocalPlayer();
            float averageEnergy = 0;
            float energySum = 0;
            
            // Per card, the name goes into the analytics deck list and the energy cost into the
            // sum; for costs 2, 3 and 4 the average is 9 / 3 = 3.
            int nDeckSize = data.shipDatas[0].cardDatas.Length; //Currently assumes the 0 ship is always the players - In the future this won't be the case
            string[] sCardList = new string[nDeckSize]; //Deck list to send to analytics

            for (int i = 0; i < nDeckSize; i++)
            {
                sCardList[i] = DataLoader.LoadUnitData((data.shipDatas[0].cardDatas[i]).unitType).name;
                energySum += DataLoader.LoadUnitData((data.shipDatas[0].cardDatas[i]).unitType).energyCost; ;
            }

            averageEnergy = energySum / nDeckSize;
            AnalyticsManager.instance.UserDeck(sCardList); // Send to Analytics
            AnalyticsManager.instance.StartMatch(averageEnergy); //Send to Analytics

        }
    }

    /// <summary>
    /// Readiness slots are id * 3 plus an offset, so player 1 owns slots 3, 4 and 5; the server
    /// marks offset 0 for itself.
    /// </summary>
    public void StartServer() {
        Debug.Log("PlayerController.StartServer()  id? " + id);
        
        matchSceneController = FindObjectOfType<MatchSceneController>();
	

        if (isServer == true) {
            matchSceneController.InitializeServerPlayer(this, 0);
            matchSceneController.matchStateController.OnPlayerControllerReady((id * 3) + 0);
            
            // In Host build mode the server also marks offsets 1 and 2, because on a host
            // StartClient never runs to send them.
            if (GameConstants.BUILD_MODE == BuildMode.Host) {
                matchSceneController.matchStateController.OnPlayerControllerReady((id * 3) + 1);
                matchSceneController.matchStateController.OnPlayerControllerReady((id * 3) + 2);
            }
        }
    }
    
    public void StartClient() {
        Debug.Log("OnStartClient()");
        matchSceneController = FindObjectOfType<MatchSceneController>();
        matchSceneController.InitializeClientPlayer(this, 0);
        
        List<NetworkClient> clients = NetworkClient.allClients;
        Debug.Log("PlayerController() has " + clients.Count + " NetworkClients");
        // Takes the first registered client as the connection that carries the ready message.
        this.networkClient = clients[0];
        
        // The local player's own object reports offset 1, and copies of other players' objects
        // report offset 2; a local player with id 1 sends 4.
        int readyID = (this.id * 3) + (isLocalPlayer ? 1 : 2);
        networkClient.Send(
            48,
            new IntegerMessage(readyID)
        );
    }
    
    private void OnGUI() {
        if (isServer == true) {
            // OnGUI can run several times per frame, so every connection's average ping is logged
            // that often while this runs on the server.
            for (int i = 0; i < Network.connections.Length; i++) {
                Debug.Log("Player Ping: " + Network.connections[i] + " - "
                    + Network.GetAveragePing(Network.connections[i]) + " ms");
            }
        }
    }

    public void Initialize(ShipController _shipController) {
        shipController = _shipController;
    }
    
    /// <summary>
    /// Detaches this player from its ship and from the match scene before dropping both references.
    /// </summary>
    private void OnDestroy() {
        Debug.Log("PlayerController.OnDestroy() isServer? " + isServer + " isClient? " + isClient + " isLocalPlayer? " + isLocalPlayer);

        // Have to manaully clean-up because GameObject might not be destroyed...
        shipController.RemovePlayer();
        matchSceneController.RemovePlayer(this);
        
        shipController = null;
        matchSceneController = null;
    }
    
    // COMPLEX RTT ATTEMPT TO USE LATENCY //
    private void MeasureRTTResponse(PingData pingData) {
        // Halves the round trip as a one-way estimate: start 10.0 and return 10.3 give 0.15. Both
        // stamps come from the local clock of the client that started the ping.
        lastClientRTT = (pingData.returnTime - pingData.startTime) / 2f;
        Debug.Log("CLient->Server RTT: " + lastClientRTT);
        
    }

    /// <summary>
    /// Server-started ping: the server stamps start, and the RPC reaches the clients; the local
    /// player stamps received and sends a command; the server stamps return and passes the result
    /// on. Client-started ping: the client stamps start, and a command reaches the server; the
    /// server stamps received and sends an RPC; the local player stamps return and computes the
    /// RTT.
    /// </summary>
    public void MeasureRTT() {
        if (isServer == true) {
            PingData pingData = new PingData();
            pingData.isFromServer = true;
            pingData.startTime = Time.time;
            
            CallRpcNetworkPing(pingData);

        } else if (isClient == true && isLocalPlayer == true) {
            PingData pingData = new PingData();
            pingData.isFromServer = false;
            pingData.startTime = Time.time;
            
            CallCmdNetworkPing(pingData);
        }
    }
    
    [ClientRpc]
    public void RpcNetworkPing(PingData pingData) {       

        // An RPC arrives at every client's copy of this object, so only the owning client answers
        // or measures.
        if (pingData.isFromServer == true && isLocalPlayer == true) {
            pingData.receivedTime = Time.time;
            CallCmdNetworkPing(pingData);

        } else if (pingData.isFromServer == false && isLocalPlayer == true) {
            pingData.returnTime = Time.time;
            MeasureRTTResponse(pingData);
        }
    }
    
    [Command]
    public void CmdNetworkPing(PingData pingData) {
        if (pingData.isFromServer == true) {
            pingData.returnTime = Time.time;
            
            matchSceneController.matchStateController.MeasureRTTCallback(this, pingData);
            
        } else {
            pingData.receivedTime = Time.time;
            CallRpcNetworkPing(pingData);
        }
    }
    
    [Client]
    public void CompleteTurn() {
        // Logs a warning and returns when no client is active, which is the check that the Client
        // attribute implies.
        if (NetworkClient.active == false) {
            Debug.LogWarning("[Client] function 'System.Void PlayerController::CompleteTurn()' called on server");
            return;
        }
        CallCmdCompleteTurn();
    }
    
    [Command]
    public void CmdCompleteTurn() {
        // Completes the turn for this object's synced id; the client does not supply a player
        // number.
        matchSceneController.matchStateController.PlayerCompletedTurn(id);
    }

    [Client]
    public void DeployCard(DeployData deployData) {
        if (NetworkClient.active == false) {
            Debug.LogWarning("[Client] function 'System.Void PlayerController::DeployCard(DeployData)' called on server");
            return;
        }
        
        CallCmdDeployCard(deployData);
    }
    
    [Command]
    public void CmdDeployCard(DeployData deployData) {
        ShipController ship = null;
        // The ship is chosen by the playerID in the message, and the first match wins.
        for (int i = 0; i < matchSceneController.shipControllers.Length; i++) {
            if (matchSceneController.shipControllers[i].playerID == deployData.playerID) {
                ship = matchSceneController.shipControllers[i];
                break;
            }
        }
        
        if (ship == null) {
            Debug.LogWarning("PlayerController.CmdDeployCard() no ship for playerID " + deployData.playerID);
            return;
        }
        
        // On the server, isLocalPlayer is true only for the host's own player object, so that
        // object may deploy to any matched ship; any other object may only deploy to the ship
        // passed to Initialize.
        if (isLocalPlayer == false && ship != shipController) {
            Debug.LogWarning("PlayerController.CmdDeployCard() playerID " + deployData.playerID + " does not belong to this player");
            return;
        }
        
        float x;
        // Mirrors the horizontal position when the message names a different ship than the matched
        // one, so an x of 3 becomes -3.
        if (deployData.shipID != ship.shipID) {
            x = -deployData.pos2D.x;
        } else {
            x = deployData.pos2D.x;
        }

        float matchTime = matchSceneController.matchStateController.matchTime;
        // Deploys at the later of the requested time plus the target delay and the current time
        // plus the minimum buffer: original time 10, delay 1, current time 10.8 and buffer 0.5
        // give max(11, 11.3) = 11.3.
        float newMatchTime = Mathf.Max(deployData.origMatchTime + GameConstants.UNIT_DEPLOY_TARGET_DELAY, matchTime + GameConstants.UNIT_DEPLOY_MIN_BUFFER);
        
        matchSceneController.matchStateController.DeployUnitFromCard(deployData.unitType, ship, x, deployData.laneID, newMatchTime, true, deployData.cardID, deployData.newCardSortOrder);
    }
    
    //********************
    // Generated UNet code
    //********************
    private void UNetVersion() {}
    /// <summary>
    /// SetSyncVar sets dirty bit 2, the bit that OnSerialize tests before writing data.
    /// </summary>
    public PlayerData Networkdata { get { return data; } [param: In] set { SetSyncVar(value, ref data, 2u); } }

    /// <summary>
    /// Each Invoke handler receives the target object and a reader. It checks that the expected
    /// side is active, reads the arguments in the order the Call wrapper wrote them, and calls the
    /// method.
    /// </summary>
    protected static void InvokeSyncListidList(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("SyncList idList called on server.");
            return;
        }
        ((PlayerController)obj).idList.HandleMsg(reader);
    }

    protected static void InvokeCmdCmdNetworkPing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdNetworkPing called on client.");
            return;
        }
        ((PlayerController)obj).CmdNetworkPing(GeneratedNetworkCode._ReadPingData_None(reader));
    }

    protected static void InvokeCmdCmdCompleteTurn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCompleteTurn called on client.");
            return;
        }
        ((PlayerController)obj).CmdCompleteTurn();
    }

    protected static void InvokeCmdCmdDeployCard(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDeployCard called on client.");
            return;
        }
        ((PlayerController)obj).CmdDeployCard(GeneratedNetworkCode._ReadDeployData_None(reader));
    }

    /// <summary>
    /// On a host the command runs in place with no network hop. Otherwise the writer gets two
    /// shorts (0, then 5), the packed command hash, this object's netId and the arguments, in the
    /// order that InvokeCmdCmdNetworkPing reads them back.
    /// </summary>
    public void CallCmdNetworkPing(PingData pingData)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdNetworkPing called on server.");
            return;
        }
        if (base.isServer)
        {
            CmdNetworkPing(pingData);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)PlayerController.kCmdCmdNetworkPing);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WritePingData_None(networkWriter, pingData);
        SendCommandInternal(networkWriter, 0, "CmdNetworkPing");
    }

    public void CallCmdCompleteTurn()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdCompleteTurn called on server.");
            return;
        }
        if (base.isServer)
        {
            CmdCompleteTurn();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)PlayerController.kCmdCmdCompleteTurn);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdCompleteTurn");
    }

    public void CallCmdDeployCard(DeployData deployData)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDeployCard called on server.");
            return;
        }
        if (base.isServer)
        {
            CmdDeployCard(deployData);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)PlayerController.kCmdCmdDeployCard);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteDeployData_None(networkWriter, deployData);
        SendCommandInternal(networkWriter, 0, "CmdDeployCard");
    }

    protected static void InvokeRpcRpcNetworkPing(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcNetworkPing called on server.");
            return;
        }
        ((PlayerController)obj).RpcNetworkPing(GeneratedNetworkCode._ReadPingData_None(reader));
    }

    /// <summary>
    /// Has the same layout as the command wrappers, but the second short is 2 and SendRPCInternal
    /// sends it to the clients' copies of this object.
    /// </summary>
    public void CallRpcNetworkPing(PingData pingData)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcNetworkPing called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)PlayerController.kRpcRpcNetworkPing);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WritePingData_None(networkWriter, pingData);
        SendRPCInternal(networkWriter, 0, "RpcNetworkPing");
    }
    public override int GetNetworkChannel()
    {
        return 1;
    }
    /// <summary>
    /// Registers each handler under its hash so incoming commands, RPCs and list messages can find
    /// it. It also records the behaviour name with channel 1 for the network CRC check.
    /// </summary>
    static PlayerController()
    {
        kCmdCmdNetworkPing = -17285437;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerController), kCmdCmdNetworkPing, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdNetworkPing));
        kCmdCmdCompleteTurn = -912200781;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerController),  kCmdCmdCompleteTurn, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdCompleteTurn));
        kCmdCmdDeployCard = 337744436;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerController), kCmdCmdDeployCard, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDeployCard));
        kRpcRpcNetworkPing = -1815709395;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerController), kRpcRpcNetworkPing, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcNetworkPing));
        kListidList = -435281896;
        NetworkBehaviour.RegisterSyncListDelegate(typeof(PlayerController), kListidList, new NetworkBehaviour.CmdDelegate(InvokeSyncListidList));
        NetworkCRC.RegisterBehaviour("PlayerController", 1);
    }

    /// <summary>
    /// An initial spawn with forceAll writes both fields with no mask. Otherwise the dirty mask is
    /// written once, before the first dirty field, and then the list (bit 1) and data (bit 2)
    /// follow in that order. With only data dirty, the output is mask 2 followed by the PlayerData.
    /// With nothing dirty, the mask is still written and false is returned.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            SyncListInt.WriteInstance(writer, idList);
            GeneratedNetworkCode._WritePlayerData_None(writer, data);
            return true;
        }
        bool flag = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            SyncListInt.WriteInstance(writer, idList);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            GeneratedNetworkCode._WritePlayerData_None(writer, data);
        }
        if (!flag)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return flag;
    }

    /// <summary>
    /// Mirrors OnSerialize: the initial state reads both fields with no mask; otherwise it reads
    /// the mask and then each flagged field in the same order.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            SyncListInt.ReadReference(reader, idList);
            data = GeneratedNetworkCode._ReadPlayerData_None(reader);
            return;
        }
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            SyncListInt.ReadReference(reader, idList);
        }
        if ((num & 2) != 0)
        {
            data = GeneratedNetworkCode._ReadPlayerData_None(reader);
        }
    }
}

// Network messages
[System.Serializable]
public class DeployData {
    /// <summary>
    /// CmdDeployCard compares shipID with the matched ship's shipID to decide whether to mirror x.
    /// </summary>
    public int shipID;
    /// <summary>
    /// Selects which ship controller receives the deployed unit.
    /// </summary>
    public int playerID;
    /// <summary>
    /// The base time for scheduling the deployment, before the target delay is added.
    /// </summary>
    public float origMatchTime;
    public int cardID;
    public UnitType unitType;
    public int laneID;
    public int[] newCardSortOrder;
    
    /// <summary>
    /// Only the x component is read when deploying.
    /// </summary>
    public Vector2 pos2D;
}

[System.Serializable]
public class PingData {
    /// <summary>
    /// Chooses which branch the RPC and the command take. Each time field holds Time.time on the
    /// machine that stamped that hop.
    /// </summary>
    public bool isFromServer;
    public float startTime;
    public float receivedTime;
    public float returnTime;
}
