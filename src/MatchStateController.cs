using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

/// <summary>
/// The match's authority on the server and its mirror on the clients. The server seats the
/// players, measures each client's clock, starts the match, numbers the units, turns the units'
/// events into UnitStateMsgs, keeps the score and ends the match. Clients follow the clock from
/// the start time the server gave them and apply the server's MatchStateMsgs when their match
/// time arrives.
/// </summary>
public class MatchStateController : MonoBehaviour {

    // MatchStateMsg.type values
    public const short MATCH_STATE_SCORE = 0;           // playerID now has points
    public const short MATCH_STATE_OVERTIME = 1;        // regulation ended in a tie
    public const short MATCH_STATE_ENDED = 2;           // playerID won with points (-1: a draw at points)
    public const short MATCH_STATE_TURN_RESUMED = 3;    // async play: the clock goes on after the turn that ended at matchTime

    // How many random numbers a unit with hasRandomness is given; it cycles through them.
    const int RANDOM_INTS_PER_UNIT = 10;

    // The readiness message that PlayerController sends with an IntegerMessage (playerId*3+k).
    const short PLAYER_READY_MSG_TYPE = 48;

    public MatchStatus status { get; private set; }
    public float matchTime { get; private set; }
    public bool isServer { get; private set; }
    public bool isPaused { get; private set; }

    MatchSceneController matchSceneController;
    UIController uiController;
    bool isOperating;

    // Clock (each peer in its own Time.time)
    bool hasMatchStartTime;
    float matchStartTime;
    float pausedDuration;
    float pauseStartTime;
    float nextTurnEndTime;
    float nextHandIncrementTime;

    int[] scores;

    // Server: seats, readiness and clock sync
    int nextPlayerIDValue;
    bool isMatchInitialized;
    bool isMeasuringRTT;
    HashSet<int> readyIDs = new HashSet<int>();
    List<PlayerController> rttPlayers = new List<PlayerController>();
    Dictionary<PlayerController, float> clockOffsets = new Dictionary<PlayerController, float>();
    HashSet<int> completedTurnPlayerIDs = new HashSet<int>();

    // Server: unit ids
    int nextReservedUnitID;
    int nextUnitID;
    HashSet<UnitController> killedUnits = new HashSet<UnitController>();

    // Client: match states waiting for their match time, in time order
    List<MatchStateMsg> matchStateQueue = new List<MatchStateMsg>();

    /// <summary>
    /// Called by MatchStateCommunicationManager when the network starts it. A host gets both
    /// OnStartServer and OnStartClient, so only the first call does anything.
    /// </summary>
    public void StartOperating()
    {
        if (isOperating)
        {
            return;
        }

        Debug.Log("MatchStateController.StartOperating()");
        matchSceneController = FindObjectOfType<MatchSceneController>();
        uiController = FindObjectOfType<UIController>();
        isOperating = true;

        ResetState();
    }

    public void OnStartServer()
    {
        Debug.Log("MatchStateController.OnStartServer()");
        isServer = true;

        NetworkServer.RegisterHandler(PLAYER_READY_MSG_TYPE, OnPlayerControllerReadyMessage);
    }

    void OnPlayerControllerReadyMessage(NetworkMessage netMsg)
    {
        OnPlayerControllerReady(netMsg.ReadMessage<IntegerMessage>().value);
    }

    /// <summary>
    /// Player ids are handed out in joining order: 0, then 1.
    /// </summary>
    public int nextPlayerID()
    {
        return nextPlayerIDValue++;
    }

    /// <summary>
    /// _id is playerId*3+k, where k is 0 when the server has the player object, 1 when its own
    /// client has it and 2 when the other client has it. Ids may come more than once (a host
    /// reports all three for every player). When every id is in and both seats are taken, the
    /// clocks are measured.
    /// </summary>
    public void OnPlayerControllerReady(int _id)
    {
        readyIDs.Add(_id);
        Debug.Log("MatchStateController.OnPlayerControllerReady() id: " + _id + " ready: " + readyIDs.Count + "/" + (GameConstants.PLAYERS_PER_MATCH * 3));

        MeasureRTTWhenReady();
    }

    /// <summary>
    /// Both seats are taken (server).
    /// </summary>
    public void InitializeMatch()
    {
        Debug.Log("MatchStateController.InitializeMatch()");
        isMatchInitialized = true;

        MeasureRTTWhenReady();
    }

    void MeasureRTTWhenReady()
    {
        if (isMeasuringRTT || !isMatchInitialized || readyIDs.Count < GameConstants.PLAYERS_PER_MATCH * 3)
        {
            return;
        }

        isMeasuringRTT = true;
        rttPlayers = new List<PlayerController>(matchSceneController.playerControllers);
        clockOffsets.Clear();

        Debug.Log("MatchStateController measuring RTT of " + rttPlayers.Count + " players");
        for (int i = 0; i < rttPlayers.Count; i++)
        {
            rttPlayers[i].MeasureRTT();
        }
    }

    /// <summary>
    /// startTime and returnTime are the server's clock, receivedTime is the client's: the client's
    /// clock is ahead of the server's by receivedTime minus the middle of the round trip. A host's
    /// own client shares the server's clock. When every player answered, the match starts.
    /// </summary>
    public void MeasureRTTCallback(PlayerController player, PingData ping)
    {
        if (!isMeasuringRTT || hasMatchStartTime || !rttPlayers.Contains(player))
        {
            return;
        }

        float offset = (player.isLocalPlayer ? 0f : ping.receivedTime - ((ping.startTime + ping.returnTime) * 0.5f));
        clockOffsets[player] = offset;
        Debug.Log("MatchStateController.MeasureRTTCallback() player: " + player.id + " RTT: " + (ping.returnTime - ping.startTime).ToString("N3") + " clockOffset: " + offset.ToString("N3"));

        if (clockOffsets.Count < rttPlayers.Count)
        {
            return;
        }

        // Everyone answered: the match starts a little ahead, in every player's own clock.
        float serverStartTime = Time.time + GameConstants.MATCH_STATUS_LABEL_DURATION;
        uint[] playerObjNetIds = new uint[rttPlayers.Count];
        float[] startTimes = new float[rttPlayers.Count];
        for (int i = 0; i < rttPlayers.Count; i++)
        {
            playerObjNetIds[i] = rttPlayers[i].netId.Value;
            startTimes[i] = serverStartTime + clockOffsets[rttPlayers[i]];
        }

        SetMatchStartTime(serverStartTime);
        MatchStateCommunicationManager.instance.CallRpcStartMatch(playerObjNetIds, startTimes);

        string matchId = "match-" + System.DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + "-" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
        Debug.Log("(Svr) Starting match " + matchId + " matchStartTime: " + serverStartTime.ToString("N3") + " currentTime: " + Time.time.ToString("N3"));
        MatchPlaybackManager.instance.StartRecording(matchId);

        matchSceneController.StartMatch();
    }

    /// <summary>
    /// The Time.time at which matchTime is 0, in this peer's clock.
    /// </summary>
    public void SetMatchStartTime(float _matchStartTime)
    {
        matchStartTime = _matchStartTime;
        hasMatchStartTime = true;
        pausedDuration = 0f;
        nextTurnEndTime = GameConstants.TICK_DURATION;
        nextHandIncrementTime = GameConstants.HAND_INCREMENT_DELAY;
        matchTime = Time.time - matchStartTime;

        uiController.UpdateMatchStatus("Get Ready");
    }

    public float GetMatchStartTime()
    {
        return matchStartTime;
    }

    //********************
    // Clock
    //********************

    void FixedUpdate()
    {
        if (!isOperating || !hasMatchStartTime)
        {
            return;
        }

        if (!isPaused)
        {
            matchTime = Time.time - matchStartTime - pausedDuration;
        }

        if (status == MatchStatus.Ready && matchTime >= 0f)
        {
            status = MatchStatus.Regulation;
            Debug.Log("MatchStateController: Regulation @ " + matchTime.ToString("N3"));
            uiController.UpdateMatchStatus("Regulation");
        }

        // Async play: the clock stops at the end of every turn, on every peer.
        if (GameConstants.IS_ASYNC_PLAY && !isPaused && IsMatchRunning() && matchTime >= nextTurnEndTime)
        {
            pauseStartTime = Time.time - (matchTime - nextTurnEndTime);
            matchTime = nextTurnEndTime;
            isPaused = true;
            Debug.Log("MatchStateController: turn ended, paused @ " + matchTime.ToString("N3"));
        }

        if (isServer)
        {
            UpdateServerMatchState();
        }
        else
        {
            // Apply the server's match states that are due.
            while (matchStateQueue.Count > 0 && matchStateQueue[0].matchTime <= matchTime)
            {
                MatchStateMsg matchStateMsg = matchStateQueue[0];
                matchStateQueue.RemoveAt(0);
                ApplyMatchState(matchStateMsg);
            }
        }

        // Every peer grows the hands at the same match times.
        while (IsMatchRunning() && matchTime >= nextHandIncrementTime)
        {
            Debug.Log("MatchStateController: IncrementHand @ " + matchTime.ToString("N3"));
            for (int i = 0; i < matchSceneController.shipControllers.Length; i++)
            {
                matchSceneController.shipControllers[i].IncrementHand();
            }
            nextHandIncrementTime += GameConstants.HAND_INCREMENT_DELAY;
        }
    }

    void Update()
    {
        if (!isOperating)
        {
            return;
        }

        if (status == MatchStatus.Ready)
        {
            uiController.UpdateClock(GameConstants.MATCH_REGULATION_DURATION);
        }
        else if (status == MatchStatus.Regulation)
        {
            uiController.UpdateClock(GameConstants.MATCH_REGULATION_DURATION - matchTime);
        }
        else if (status == MatchStatus.Overtime)
        {
            uiController.UpdateClock(GameConstants.MATCH_REGULATION_DURATION + GameConstants.MATCH_OVERTIME_DURATION - matchTime);
        }
    }

    bool IsMatchRunning()
    {
        return (status == MatchStatus.Regulation || status == MatchStatus.Overtime);
    }

    void UpdateServerMatchState()
    {
        // Async play: the turn is over when both players completed it, or after the wait.
        if (isPaused && (completedTurnPlayerIDs.Count >= GameConstants.PLAYERS_PER_MATCH || Time.time - pauseStartTime >= GameConstants.ASYNC_TURN_WAIT_DURATION))
        {
            ResumeClock();
            completedTurnPlayerIDs.Clear();
            PropagateMatchState(MATCH_STATE_TURN_RESUMED, -1, 0);
        }

        if (status == MatchStatus.Regulation && matchTime >= GameConstants.MATCH_REGULATION_DURATION)
        {
            if (scores[0] == scores[1])
            {
                Debug.Log("(Svr) Regulation ended in a tie " + scores[0] + ":" + scores[1] + ", Overtime @ " + matchTime.ToString("N3"));
                status = MatchStatus.Overtime;
                PropagateMatchState(MATCH_STATE_OVERTIME, -1, 0);
                StartOvertime();
            }
            else
            {
                EndMatch();
            }
        }
        else if (status == MatchStatus.Overtime && matchTime >= GameConstants.MATCH_REGULATION_DURATION + GameConstants.MATCH_OVERTIME_DURATION)
        {
            EndMatch();
        }
    }

    void ResumeClock()
    {
        if (!isPaused)
        {
            return;
        }

        pausedDuration += Time.time - pauseStartTime;
        nextTurnEndTime += GameConstants.TICK_DURATION;
        isPaused = false;
        Debug.Log("MatchStateController: resumed @ " + matchTime.ToString("N3"));
    }

    /// <summary>
    /// Async play: a player's turn is complete (server).
    /// </summary>
    public void PlayerCompletedTurn(int _playerID)
    {
        Debug.Log("MatchStateController.PlayerCompletedTurn() playerID: " + _playerID + " @ " + matchTime.ToString("N3"));

        if (GameConstants.IS_ASYNC_PLAY && IsMatchRunning())
        {
            completedTurnPlayerIDs.Add(_playerID);
        }
    }

    //********************
    // Match states
    //********************

    void PropagateMatchState(short _type, int _playerID, int _points)
    {
        MatchStateMsg matchStateMsg = new MatchStateMsg();
        matchStateMsg.type = _type;
        matchStateMsg.matchTime = matchTime;
        matchStateMsg.playerID = _playerID;
        matchStateMsg.points = _points;

        MatchStateCommunicationManager.instance.RecordStateAndPropagateMatchStateToClient(matchStateMsg);
    }

    /// <summary>
    /// Client: a match state from the server, applied when its match time arrives. Messages of
    /// the same time keep their order. A host already applied it as the server.
    /// </summary>
    public void AddMatchStateToQueue(MatchStateMsg matchStateMsg)
    {
        if (isServer)
        {
            return;
        }

        Debug.Log("MatchStateController.AddMatchStateToQueue() type: " + matchStateMsg.type + " @ " + matchStateMsg.matchTime.ToString("N3") + " currentMatchTime: " + matchTime.ToString("N3"));

        int addIdx = matchStateQueue.Count;
        while (addIdx > 0 && matchStateQueue[addIdx - 1].matchTime > matchStateMsg.matchTime)
        {
            addIdx--;
        }
        matchStateQueue.Insert(addIdx, matchStateMsg);
    }

    void ApplyMatchState(MatchStateMsg matchStateMsg)
    {
        Debug.Log("MatchStateController.ApplyMatchState() type: " + matchStateMsg.type + " @ " + matchStateMsg.matchTime.ToString("N3") + " currentMatchTime: " + matchTime.ToString("N3"));

        if (matchStateMsg.type == MATCH_STATE_SCORE)
        {
            scores[matchStateMsg.playerID] = matchStateMsg.points;
            UpdateScoreDisplay();
        }
        else if (matchStateMsg.type == MATCH_STATE_OVERTIME)
        {
            status = MatchStatus.Overtime;
            StartOvertime();
        }
        else if (matchStateMsg.type == MATCH_STATE_ENDED)
        {
            ResumeClock();
            status = MatchStatus.Ended;
            ShowEndOfMatch(matchStateMsg.playerID);
        }
        else if (matchStateMsg.type == MATCH_STATE_TURN_RESUMED)
        {
            ResumeClock();
        }
        else
        {
            Debug.LogWarning("MatchStateController.ApplyMatchState() unknown type: " + matchStateMsg.type);
        }
    }

    void StartOvertime()
    {
        matchSceneController.ResetForOvertime();
        uiController.UpdateMatchStatus("Overtime");
    }

    /// <summary>
    /// An opponent unit boarded a ship: a point to the unit's player (server). Reaching
    /// MATCH_MAX_SCORE ends the match at once.
    /// </summary>
    public void BoardedShip(int _playerID)
    {
        if (!isServer || !IsMatchRunning())
        {
            return;
        }

        scores[_playerID]++;
        Debug.Log("(Svr) BoardedShip() playerID: " + _playerID + " score: " + scores[0] + ":" + scores[1] + " @ " + matchTime.ToString("N3"));

        PropagateMatchState(MATCH_STATE_SCORE, _playerID, scores[_playerID]);
        UpdateScoreDisplay();

        if (scores[_playerID] >= GameConstants.MATCH_MAX_SCORE)
        {
            EndMatch();
        }
    }

    void UpdateScoreDisplay()
    {
        for (int i = 0; i < matchSceneController.shipControllers.Length; i++)
        {
            uiController.UpdateScore(i, scores[matchSceneController.shipControllers[i].playerID]);
        }
    }

    /// <summary>
    /// Server: the match is over on every peer. Reports it, saves the replay, and a dedicated
    /// server gets ready for the next match after a while.
    /// </summary>
    void EndMatch()
    {
        ResumeClock();
        status = MatchStatus.Ended;

        int winnerPlayerID = -1;
        if (scores[0] > scores[1])
        {
            winnerPlayerID = 0;
        }
        else if (scores[1] > scores[0])
        {
            winnerPlayerID = 1;
        }

        Debug.Log("(Svr) EndMatch() score: " + scores[0] + ":" + scores[1] + " winner playerID: " + winnerPlayerID + " @ " + matchTime.ToString("N3"));
        PropagateMatchState(MATCH_STATE_ENDED, winnerPlayerID, (winnerPlayerID >= 0 ? scores[winnerPlayerID] : scores[0]));

        AnalyticsManager.instance.CompleteMatch(matchTime, scores[0], scores[1]);
        for (int i = 0; i < matchSceneController.shipControllers.Length; i++)
        {
            matchSceneController.shipControllers[i].SaveDeploymentAnalytics();
        }
        MatchPlaybackManager.instance.StopRecording();

        ShowEndOfMatch(winnerPlayerID);

        if (GameConstants.BUILD_MODE == BuildMode.Offline)
        {
            StartCoroutine(ResetServerWithDelay());
        }
    }

    IEnumerator ResetServerWithDelay()
    {
        yield return new WaitForSeconds(GameConstants.MATCH_ENDED_SERVER_DISCONNECT_DELAY);

        StartCoroutine(matchSceneController.InitiateResetServer());
    }

    /// <summary>
    /// The result is told from the view of this peer's own player; a dedicated server names the
    /// winner. Only a peer with a player gets the finish button.
    /// </summary>
    void ShowEndOfMatch(int winnerPlayerID)
    {
        ShipController localShip = null;
        ShipController winnerShip = null;
        for (int i = 0; i < matchSceneController.shipControllers.Length; i++)
        {
            ShipController shipController = matchSceneController.shipControllers[i];
            if (shipController.playerController != null && shipController.playerController.isLocalPlayer)
            {
                localShip = shipController;
            }
            if (shipController.playerID == winnerPlayerID)
            {
                winnerShip = shipController;
            }
        }

        string result;
        if (winnerPlayerID < 0)
        {
            result = "Draw";
        }
        else if (localShip != null)
        {
            result = (localShip.playerID == winnerPlayerID ? "You Win!" : "You Lose!");
        }
        else
        {
            result = (winnerShip != null ? winnerShip.playerData.playerName : "Player " + winnerPlayerID) + " Wins!";
        }

        UpdateScoreDisplay();
        uiController.ShowEndOfMatch(result, GameConstants.BUILD_MODE != BuildMode.Offline);
    }

    /// <summary>
    /// Back to Ready for the next two players (dedicated server, after InitiateResetServer
    /// rebuilt the ships).
    /// </summary>
    public void ResetMatch()
    {
        Debug.Log("MatchStateController.ResetMatch()");
        ResetState();
    }

    void ResetState()
    {
        status = MatchStatus.Ready;
        matchTime = 0f;
        isPaused = false;
        hasMatchStartTime = false;
        matchStartTime = 0f;
        pausedDuration = 0f;

        scores = new int[GameConstants.PLAYERS_PER_MATCH];

        nextPlayerIDValue = 0;
        isMatchInitialized = false;
        isMeasuringRTT = false;
        readyIDs.Clear();
        rttPlayers.Clear();
        clockOffsets.Clear();
        completedTurnPlayerIDs.Clear();

        nextReservedUnitID = 0;
        nextUnitID = GameConstants.UNIT_ID_RESERVED;
        killedUnits.Clear();

        matchStateQueue.Clear();

        uiController.ResetMatchDisplay();
    }

    //********************
    // Unit events (server)
    //********************

    /// <summary>
    /// Doors take the reserved ids, every other unit the ids after them.
    /// </summary>
    int NextUnitID(UnitType unitType)
    {
        if (unitType == UnitType.Door && nextReservedUnitID < GameConstants.UNIT_ID_RESERVED)
        {
            return nextReservedUnitID++;
        }
        return nextUnitID++;
    }

    int[] NewRandomInts(UnitType unitType)
    {
        if (!DataLoader.LoadUnitData(unitType).hasRandomness)
        {
            return new int[0];
        }

        int[] randomInts = new int[RANDOM_INTS_PER_UNIT];
        for (int i = 0; i < randomInts.Length; i++)
        {
            randomInts[i] = Random.Range(0, GameConstants.RANDOM_NUM_MAX_VAL + 1);
        }
        return randomInts;
    }

    UnitStateMsg NewUnitStateMsg(UnitStateMsg.MsgType _type, ShipController ship, int _unitID, float _matchTime)
    {
        UnitStateMsg unitStateMsg = new UnitStateMsg();
        unitStateMsg.type = _type;
        unitStateMsg.playerID = ship.playerID;
        unitStateMsg.shipID = ship.shipID;
        unitStateMsg.unitID = _unitID;
        unitStateMsg.matchTime = _matchTime;
        unitStateMsg.targetID = -1;
        unitStateMsg.targetIDs = new int[0];
        unitStateMsg.randomInts = new int[0];
        unitStateMsg.newCardSortOrder = new int[0];
        unitStateMsg.parentUnitID = -1;
        return unitStateMsg;
    }

    /// <summary>
    /// A message about a unit where it is now. Its x is the server's, seen from the unit's side
    /// (shipID), which a confused unit has changed.
    /// </summary>
    UnitStateMsg NewUnitStateMsg(UnitStateMsg.MsgType _type, UnitController unit, ShipController ship, float _matchTime)
    {
        UnitStateMsg unitStateMsg = NewUnitStateMsg(_type, ship, unit.id, _matchTime);
        unitStateMsg.shipID = unit.shipID;
        unitStateMsg.x = unit.transform.position.x;
        unitStateMsg.laneID = unit.laneController.id;
        unitStateMsg.isFacingBase = unit.isFacingBase;
        unitStateMsg.health = unit.health;
        return unitStateMsg;
    }

    UnitStateMsg NewDeployMsg(UnitStateMsg.MsgType _type, UnitType unitType, ShipController ship, float x, int lane, float _matchTime)
    {
        UnitStateMsg unitStateMsg = NewUnitStateMsg(_type, ship, NextUnitID(unitType), _matchTime);
        unitStateMsg.unitType = unitType;
        unitStateMsg.x = x;
        unitStateMsg.laneID = lane;
        unitStateMsg.randomInts = NewRandomInts(unitType);
        return unitStateMsg;
    }

    /// <summary>
    /// Records and sends the event; the server's own ship gets it too, for the events that the
    /// server does not perform itself.
    /// </summary>
    void PropagateUnitState(UnitStateMsg unitStateMsg, ShipController shipToQueue)
    {
        MatchStateCommunicationManager.instance.RecordStateAndPropagateUnitStateToClient(unitStateMsg);

        if (shipToQueue != null)
        {
            shipToQueue.AddToUnitStateQueue(unitStateMsg);
        }
    }

    public void DeployUnit(UnitType unitType, ShipController ship, float x, int lane, UnitController parent, float delay = 0f)
    {
        UnitStateMsg unitStateMsg = NewDeployMsg(UnitStateMsg.MsgType.DeployUnit, unitType, ship, x, lane, matchTime + delay);
        unitStateMsg.parentUnitID = (parent != null ? parent.id : -1);

        PropagateUnitState(unitStateMsg, ship);
    }

    /// <summary>
    /// A card played by a player, at _matchTime. The first of the unit's numUnits bodies comes
    /// with the card (DeployCardUnit), the others are plain deployments. A card without a body
    /// is only the card (DeployCard); a deployment that is not a card has no card part.
    /// </summary>
    public void DeployUnitFromCard(UnitType unitType, ShipController ship, float x, int lane, float _matchTime, bool isCard, int cardID, int[] newCardSortOrder)
    {
        int numUnits = DataLoader.LoadUnitData(unitType).numUnits;
        Debug.Log("(Svr) DeployUnitFromCard() " + unitType + " x" + numUnits + " playerID: " + ship.playerID + " cardID: " + cardID + " @ " + _matchTime.ToString("N3") + " currentMatchTime: " + matchTime.ToString("N3"));

        if (isCard && numUnits <= 0)
        {
            UnitStateMsg cardMsg = NewUnitStateMsg(UnitStateMsg.MsgType.DeployCard, ship, -1, _matchTime);
            cardMsg.cardID = cardID;
            cardMsg.newCardSortOrder = (newCardSortOrder != null ? newCardSortOrder : new int[0]);
            PropagateUnitState(cardMsg, ship);
            return;
        }

        for (int i = 0; i < numUnits; i++)
        {
            UnitStateMsg unitStateMsg;
            if (isCard && i == 0)
            {
                unitStateMsg = NewDeployMsg(UnitStateMsg.MsgType.DeployCardUnit, unitType, ship, x, lane, _matchTime);
                unitStateMsg.cardID = cardID;
                unitStateMsg.newCardSortOrder = (newCardSortOrder != null ? newCardSortOrder : new int[0]);
            }
            else
            {
                unitStateMsg = NewDeployMsg(UnitStateMsg.MsgType.DeployUnit, unitType, ship, x, lane, _matchTime);
            }

            PropagateUnitState(unitStateMsg, ship);
        }
    }

    /// <summary>
    /// A kill is a Location message with health 0, or a SelfDestruct. A unit is killed once:
    /// it lives until the kill is applied and may be reported again meanwhile.
    /// </summary>
    public void KillUnit(UnitController unit, ShipController ship, float delay, bool isSelfDestruct = false)
    {
        if (!killedUnits.Add(unit))
        {
            return;
        }

        UnitStateMsg unitStateMsg = NewUnitStateMsg(isSelfDestruct ? UnitStateMsg.MsgType.SelfDestruct : UnitStateMsg.MsgType.Location, unit, ship, matchTime + delay);
        unitStateMsg.health = 0f;

        PropagateUnitState(unitStateMsg, ship);
    }

    /// <summary>
    /// The server's unit performs the attack itself.
    /// </summary>
    public void AttackUnit(UnitController unit, ShipController ship, UnitController target, List<UnitController> targetList, bool isBackStab)
    {
        UnitStateMsg unitStateMsg = NewUnitStateMsg(isBackStab ? UnitStateMsg.MsgType.BackStab : UnitStateMsg.MsgType.Attack, unit, ship, matchTime);
        SetTargets(unitStateMsg, target, targetList);

        PropagateUnitState(unitStateMsg, null);
    }

    /// <summary>
    /// The server's unit goes into its attack status itself.
    /// </summary>
    public void InitiateAttack(UnitController unit, ShipController ship, UnitController target, List<UnitController> targetList, bool isBackStab)
    {
        UnitStateMsg unitStateMsg = NewUnitStateMsg(isBackStab ? UnitStateMsg.MsgType.InitiateBackStab : UnitStateMsg.MsgType.InitiateAttack, unit, ship, matchTime);
        SetTargets(unitStateMsg, target, targetList);

        PropagateUnitState(unitStateMsg, null);
    }

    void SetTargets(UnitStateMsg unitStateMsg, UnitController target, List<UnitController> targetList)
    {
        unitStateMsg.targetID = (target != null ? target.id : -1);

        List<int> targetIDs = new List<int>();
        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i] != null)
            {
                targetIDs.Add(targetList[i].id);
            }
        }
        unitStateMsg.targetIDs = targetIDs.ToArray();
    }

    /// <summary>
    /// The server's unit moves itself.
    /// </summary>
    public void MoveUnitTo(UnitController unit, ShipController ship, float x, int lane)
    {
        UnitStateMsg unitStateMsg = NewUnitStateMsg(UnitStateMsg.MsgType.MoveUnit, unit, ship, matchTime);
        unitStateMsg.x = x;
        unitStateMsg.laneID = lane;

        PropagateUnitState(unitStateMsg, null);
    }

    /// <summary>
    /// The server's ship already has this order (ShipController.StartMatch).
    /// </summary>
    public void UpdateCardSortOrder(ShipController ship, int[] order, float delay)
    {
        UnitStateMsg unitStateMsg = NewUnitStateMsg(UnitStateMsg.MsgType.UpdateCardSortOrder, ship, -1, matchTime + delay);
        unitStateMsg.newCardSortOrder = order;

        PropagateUnitState(unitStateMsg, null);
    }
}
