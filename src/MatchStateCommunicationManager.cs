/*
 * Relays match and unit state from the server to clients over UNet and sets each client's match
 * clock. On the server, the Record methods first store a message with MatchPlaybackManager and
 * then broadcast it as an RPC. On clients, that RPC feeds either the MatchStateController queue or
 * the queue of each ShipController with a matching playerID. The Call methods build each RPC
 * packet and the Invoke methods read it back in the same order. The static constructor links each
 * Call to its Invoke through a shared integer key.
 */
using Unity;
using UnityEngine;
using UnityEngine.Networking;

public class MatchStateCommunicationManager : NetworkBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves and leave this field unchanged.
    /// </summary>
    public static MatchStateCommunicationManager instance;

    MatchStateController controller;
    MatchSceneController matchSceneController;

    private void Awake()
    {
        // A second instance is destroyed at once and returns before it can replace instance or
        // look up controllers, so the first object keeps its references.
        if (instance != null)
        {
            DestroyImmediate(this.gameObject);
            Debug.LogError("Only one instance of MatchStateCommunicationManager should exist");
            return;
        }

        MatchStateCommunicationManager.instance = this;

        // Each lookup takes whatever object of that type is in the scene. The start callbacks and
        // RPC handlers use these without null checks, so the scene needs one of each before this
        // runs.
        controller = FindObjectOfType<MatchStateController>();
        matchSceneController = FindObjectOfType<MatchSceneController>();
    }

    public override void OnStartServer()
    {
        // The server starts the controller and then runs the controller's server setup, while
        // OnStartClient only starts it.
        controller.StartOperating();
        controller.OnStartServer();
    }

    public override void OnStartClient()
    {
        controller.StartOperating();
    }

    /// <summary>
    /// Stores the message for playback before broadcasting it, so the server's record holds every
    /// match state it sends; [Server] keeps it from running where no server is active.
    /// </summary>
    [Server]
    public void RecordStateAndPropagateMatchStateToClient(MatchStateMsg matchStateMsg)
    {
        MatchPlaybackManager.instance.AddMatchStateMessage(matchStateMsg);
        CallRpcAddMatchStateToQueue(matchStateMsg);
    }
    /// <summary>
    /// Runs on every client, a host included, and hands the message to the controller's match state
    /// queue.
    /// </summary>
    [ClientRpc]
    public void RpcAddMatchStateToQueue(MatchStateMsg matchStateMsg)
    {
        controller.AddMatchStateToQueue(matchStateMsg);
    }

    [Server]
    public void RecordStateAndPropagateUnitStateToClient(UnitStateMsg unitStateMsg)
    {
        // N3 prints both times with three decimals, showing how far the message's stamp is from
        // the server's current match time.
        Debug.Log("PropagateUnitStateToClient: " + unitStateMsg.type + " (" + unitStateMsg.playerID + ":" + unitStateMsg.unitID + ") @ " + unitStateMsg.matchTime.ToString("N3") + " currentMatchTime: " + controller.matchTime.ToString("N3"));
        MatchPlaybackManager.instance.AddUnitStateMessage(unitStateMsg);
        CallRpcAddUnitStateToQueue(unitStateMsg);
    }
    [ClientRpc]
    public void RpcAddUnitStateToQueue(UnitStateMsg unitStateMsg)
    {
        // A host is both client and server, so it returns here without touching ship queues; only
        // pure clients route unit state below.
        if (isClient && isServer)
        {
            return;
        }

        Debug.Log("matchStateController.RpcAddToUnitStateQueue() " + unitStateMsg.unitID + " type: " + unitStateMsg.type);
        // Every ship whose playerID equals the message's playerID queues it; if none match, the
        // message is dropped.
        for (int ii = 0; ii < matchSceneController.shipControllers.Length; ii++)
        {
            ShipController shipController = matchSceneController.shipControllers[ii];

            if (shipController.playerID == unitStateMsg.playerID)
            {
                shipController.AddToUnitStateQueue(unitStateMsg);
            }
        }
    }

    /// <summary>
    /// The two arrays are paired by index, so startTimes needs an entry for every netId. Example:
    /// ids {5, 7} with times {1.5, 2.0}, on the client whose local player has netId 7, set the
    /// match start to 2.0; the other entry is skipped.
    /// </summary>
    [ClientRpc]
    public void RpcStartMatch(uint[] playerObjNetIds, float[] startTimes)
    {
        for (int ii = 0; ii < playerObjNetIds.Length; ii++)
        {
            for (int jj = 0; jj < matchSceneController.playerControllers.Count; jj++)
            {
                PlayerController player = matchSceneController.playerControllers[jj];

                if (player.netId.Value == playerObjNetIds[ii] &&  player.isLocalPlayer)
                {
                    controller.SetMatchStartTime(startTimes[ii]);
                    Debug.Log("(Client) Setting Client Match Clock: netId: " + playerObjNetIds[ii] + " matchStartTime: " + controller.GetMatchStartTime().ToString("N3") + " currentTime: " + Time.time.ToString("N3"));
                }
            }
        }
    }

    //********************
    // Generated UNet code
    //********************
    private static int kRpcRpcAddMatchStateToQueue;
    private static int kRpcRpcAddUnitStateToQueue;
    private static int kRpcRpcStartMatch;

    /// <summary>
    /// Each Invoke handler refuses to run where no client is active and reads the arguments in the
    /// exact order the matching Call method wrote them.
    /// </summary>
    protected static void InvokeRpcRpcAddMatchStateToQueue(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddMatchStateToQueue called on server.");
            return;
        }
        ((MatchStateCommunicationManager)obj).RpcAddMatchStateToQueue(GeneratedNetworkCode._ReadMatchStateMsg_None(reader));
    }

    protected static void InvokeRpcRpcAddUnitStateToQueue(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddUnitStateToQueue called on server.");
            return;
        }
        ((MatchStateCommunicationManager)obj).RpcAddUnitStateToQueue(GeneratedNetworkCode._ReadUnitStateMsg_None(reader));
    }

    /// <summary>
    /// The netId array is read before the start time array, matching the write order in
    /// CallRpcStartMatch.
    /// </summary>
    protected static void InvokeRpcRpcStartMatch(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartMatch called on server.");
            return;
        }
        ((MatchStateCommunicationManager)obj).RpcStartMatch(GeneratedNetworkCode._ReadArrayUInt32_None(reader), GeneratedNetworkCode._ReadArraySingle_None(reader));
    }

    /// <summary>
    /// Each Call method builds a packet only when a server is active: two header shorts, the RPC
    /// key, this object's netId, then the arguments, sent on channel 0. Changing this layout
    /// without changing the Invoke readers breaks decoding.
    /// </summary>
    public void CallRpcAddMatchStateToQueue(MatchStateMsg matchStateMsg)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddMatchStateToQueue called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)MatchStateCommunicationManager.kRpcRpcAddMatchStateToQueue);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteMatchStateMsg_None(networkWriter, matchStateMsg);
        SendRPCInternal(networkWriter, 0, "RpcAddMatchStateToQueue");
    }

    public void CallRpcAddUnitStateToQueue(UnitStateMsg unitStateMsg)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddUnitStateToQueue called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)MatchStateCommunicationManager.kRpcRpcAddUnitStateToQueue);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteUnitStateMsg_None(networkWriter, unitStateMsg);
        SendRPCInternal(networkWriter, 0, "RpcAddUnitStateToQueue");
    }

    public void CallRpcStartMatch(uint[] playerObjNetIds, float[] startTimes)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartMatch called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)MatchStateCommunicationManager.kRpcRpcStartMatch);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        GeneratedNetworkCode._WriteArrayUInt32_None(networkWriter, playerObjNetIds);
        GeneratedNetworkCode._WriteArraySingle_None(networkWriter, startTimes);
        SendRPCInternal(networkWriter, 0, "RpcStartMatch");
    }

    /// <summary>
    /// Runs once before the type is first used, assigning each RPC key and binding it to its Invoke
    /// handler; the key a Call method writes must match the one registered here on the receiving
    /// side.
    /// </summary>
    static MatchStateCommunicationManager()
    {
        kRpcRpcAddMatchStateToQueue = -1868427081;
        NetworkBehaviour.RegisterRpcDelegate(typeof(MatchStateCommunicationManager), kRpcRpcAddMatchStateToQueue, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcAddMatchStateToQueue));
        kRpcRpcAddUnitStateToQueue = 1660596924;
        NetworkBehaviour.RegisterRpcDelegate(typeof(MatchStateCommunicationManager), kRpcRpcAddUnitStateToQueue, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcAddUnitStateToQueue));
        kRpcRpcStartMatch = -1156179087;
        NetworkBehaviour.RegisterRpcDelegate(typeof(MatchStateCommunicationManager), kRpcRpcStartMatch, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStartMatch));
        NetworkCRC.RegisterBehaviour("MatchStateCommunicationManager", 0);
    }
}
