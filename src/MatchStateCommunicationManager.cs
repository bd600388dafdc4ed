using UnityEngine;
using UnityEngine.Networking;

public class MatchStateCommunicationManager : NetworkBehaviour
{
    public static MatchStateCommunicationManager instance;

    MatchStateController controller;
    MatchSceneController matchSceneController;

    /// <summary>
    /// A duplicate is destroyed and returns early so the first instance stays in the static field
    /// and keeps its found controllers.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(this.gameObject);
            Debug.LogError("Only one instance of MatchStateCommunicationManager should exist");
            return;
        }

        MatchStateCommunicationManager.instance = this;

        controller = FindObjectOfType<MatchStateController>();
        matchSceneController = FindObjectOfType<MatchSceneController>();
    }

    /// <summary>
    /// StartOperating runs before the controller's own server setup, so that setup always sees an
    /// operating controller.
    /// </summary>
    public override void OnStartServer()
    {
        controller.StartOperating();
        controller.OnStartServer();
    }

    public override void OnStartClient()
    {
        controller.StartOperating();
    }

    [Server]
    public void RecrodStateAndPropagateMatchStateToClient(MatchStateMsg matchStateMsg)
    {
        MatchPlaybackManager.instance.AddMatchStateMessage(matchStateMsg);
        RpcAddMatchStateToQueue(matchStateMsg);
    }
    [ClientRpc]
    public void RpcAddMatchStateToQueue(MatchStateMsg matchStateMsg)
    {
        controller.AddMatchStateToQueue(matchStateMsg);
    }

    [Server]
    public void RecordStateAndPropagateUnitStateToClient(UnitStateMsg unitStateMsg)
    {
        Debug.Log("PropagateUnitStateToClient: " + unitStateMsg.type + " (" + unitStateMsg.playerID + ":" + unitStateMsg.unitID + ") @ " + unitStateMsg.matchTime.ToString("N3") + " currentMatchTime: " + controller.matchTime.ToString("N3"));
        MatchPlaybackManager.instance.AddUnitStateMessage(unitStateMsg);
        RpcAddUnitStateToQueue(unitStateMsg);
    }
    [ClientRpc]
    public void RpcAddUnitStateToQueue(UnitStateMsg unitStateMsg)
    {
        // A host is both server and client, so it returns here and its ships get nothing through
        // this RPC.
        if (isClient && isServer)
        {
            return;
        }

        Debug.Log("matchStateController.RpcAddToUnitStateQueue() " + unitStateMsg.unitID + " type: " + unitStateMsg.type);
        // Every ship whose playerID matches is queued. If none matches, the event is dropped.
        for (int ii = 0; ii < matchSceneController.shipControllers.Length; ii++)
        {
            ShipController shipController = matchSceneController.shipControllers[ii];

            if (shipController.playerID == unitStateMsg.playerID)
            {
                shipController.AddToUnitStateQueue(unitStateMsg);
            }
        }
    }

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
                    controller.SetMatchStartTimeTime(startTimes[ii]);
                    Debug.Log("(Client) Setting Client Match Clock: netId: " + playerObjNetIds[ii] + " matchStartTime: " + controller.GetMatchStartTime().ToString("N3") + " currentTime: " + Time.time.ToString("N3"));
                }
            }
        }
    }
}
