using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

using System.Linq;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(InputManager))]
[RequireComponent(typeof(UIController))]
public class MatchSceneController : MonoBehaviour {

    [SerializeField] private GameObject ShipPrefab;
    [SerializeField] private GameObject LanePrefab;
    [SerializeField] private GameObject lightningPrefab;
    [SerializeField] private GameObject centerLightPrefab;
    [SerializeField] private GameObject speedUpPrefab;

    MatchStateController _matchStateController;
    UIController uiController;

    private static readonly float[] shipXOffsets = { -5.7f, 7.92f };
    private static readonly float[] shipYOffsets = { -3.0f, 4.7f };

    public PlayerData[] playerDatas { get; private set; }
    public LaneController[] laneControllers { get; private set; }
    public List<PlayerController> playerControllers { get; protected set; }
    public ShipController[] shipControllers { get; protected set; }

    GameObject speedUpObj;
    GameObject lightningObj;
    LightController lightningController;
    GameObject centerLightObj;
    LightController centerLightController;

    float lightningTimer;

    public bool isServer { get; private set; }
    public bool isClient { get; private set; }

    public MatchStateController matchStateController
    {
        get
        {
            if (_matchStateController == null)
                _matchStateController = FindObjectOfType<MatchStateController>();

            return _matchStateController;
        }
    }

    /// <summary>
    /// Lanes are built first, then the ships. The network is started one frame later in every build
    /// mode.
    /// </summary>
    void Awake()
    {
        uiController = this.GetComponent<UIController>();
        playerControllers = new List<PlayerController>();

        // Generate the shiplane
        int laneNo = 0;
        laneControllers = new LaneController[GameConstants.LANE_Y_OFFSETS.Length];
        foreach (float y in GameConstants.LANE_Y_OFFSETS)
        {
            GameObject laneObj = Instantiate(LanePrefab);
            laneObj.transform.position = new Vector3(0, y, 0);

            // Set the sorting order
            laneObj.GetComponent<SpriteRenderer>().sortingOrder = laneNo;
            laneObj.GetComponent<LaneController>().Initialize(laneNo);

            laneControllers[laneNo] = laneObj.GetComponent<LaneController>();
            laneNo++;
        }

       
        ResetMatchScene();

        // Only for Offline Mode, for online modes the network manager will handle this
        if (GameConstants.BUILD_MODE == BuildMode.Offline)
        {
            // Position the camera to center the screen between both players
            // This is only used in offline mode for now
            Camera gameCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            gameCam.orthographicSize = 4.9f;
            GameObject.FindGameObjectWithTag("MainCamera").transform.position += Vector3.up;

            // Disable the Input Manager
            //
            // (it was only used to input swiping from keyboard for easier testing)
            //
            InputManager inputMgr = this.GetComponent<InputManager>(); 
            inputMgr.enabled = false;
        }
        else if (GameConstants.BUILD_MODE == BuildMode.Client)
        {
            // If there is an existing host or client running, shut it down
            NetworkClient.ShutdownAll();
        }
        else if (GameConstants.BUILD_MODE == BuildMode.Host)
        {
            Camera gameCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            gameCam.orthographicSize = 4.9f;
            GameObject.FindGameObjectWithTag("MainCamera").transform.position += Vector3.up;
        }

        StartCoroutine(StartNetworkManagerWithDelay());
    }

    void ResetMatchScene()
    {
        // Destroy old ships
        if (shipControllers != null)
        {
            for (int i = 0; i < shipControllers.Length; i++)
            {
                Destroy(shipControllers[i].gameObject);
            }
        }
        // There are always exactly two ships, and each ship's index equals its shipID. Seating and
        // light bounds rely on ids 0 and 1.
        shipControllers = new ShipController[2];

        // Generate units
        for (int i = 0; i < 2; i++)
        {
            GameObject shipObj = Instantiate(ShipPrefab);
            ShipController shipController = shipObj.GetComponent<ShipController>();

            shipController.shipID = i;
            shipObj.transform.position = new Vector3(shipXOffsets[i], shipYOffsets[i], 0);

            shipControllers[i] = shipController;
        }
    }

    IEnumerator StartNetworkManagerWithDelay()
    {
        // Give a frame to start the network manager
        yield return null;

        Debug.Log("Starting Server/Client");

        GameNetworkManager networkManager = GameNetworkManager.instance;

        // Nothing is started if a client or server is already running.
        if (!NetworkClient.active && !NetworkServer.active)
        {
            networkManager.useWebSockets = (GameConstants.NETWORK_MODE == NetworkMode.WebSockets);

            // Host runs server and local client together. Client only connects. Offline starts a
            // server with no local player.
            if (GameConstants.BUILD_MODE == BuildMode.Host)
            {
                networkManager.StartHost();
            }
            else if (GameConstants.BUILD_MODE == BuildMode.Client)
            {
                if (GameConstants.DEBUG_AWS_SERVER)
                {
                    networkManager.networkAddress = "203.0.113.10";
                }
                // Assigned after the debug address, so PlayFab matchmaking values take precedence
                // over it.
                if (PlayFabClientManager.Instance != null && PlayFabClientManager.Instance.isPlayFabMatch)
                {
                    networkManager.networkAddress = PlayFabClientManager.Instance.matchMakingHost;
                    networkManager.networkPort = PlayFabClientManager.Instance.matchMakingPort;
                }

                networkManager.StartClient();
            }

            else if (GameConstants.BUILD_MODE == BuildMode.Offline)
            {
                // Offline Mode
                if (PlayfabServerSettings.Instance.isPlayFabRun)
                {
                    // In PlayFab runs the server uses the configured domain and port instead of
                    // the network manager's defaults.
                    networkManager.networkAddress = PlayfabServerSettings.Instance.ServerHostDomain;
                    networkManager.networkPort = PlayfabServerSettings.Instance.ServerHostPort;
                }
                networkManager.StartServer();
            }
        }
    }

    /// <summary>
    /// Entries that were already destroyed are skipped.
    /// </summary>
    void OnDestroy()
    {
        // Destroy ships
        for (int i = shipControllers.Length - 1; i >= 0; i--)
        {
            if (shipControllers[i] != null && shipControllers[i].gameObject != null)
                Destroy(shipControllers[i].gameObject);
        }

        shipControllers = null;

        // Destroy lanes
        for (int i = laneControllers.Length - 1; i >= 0; i--)
        {
            if (laneControllers[i] != null && laneControllers[i].gameObject != null)
                Destroy(laneControllers[i].gameObject);
        }

        laneControllers = null;

        _matchStateController = null;
    }

    /// <summary>
    /// Initializes the shipPrefab and sets up data prior to client preparing to join game. Not called by playerControllers when 
    /// they initialize match scene on their own.
    /// 
    /// Can be called either on the server or the client based on whether the player is a LocalPlayer on Client or not on Server
    /// </summary>
    /// <param name="playerController"></param>
    /// <param name="deckNo"></param>
    /// <param name="shipID"></param>
    public void InitializePlayerShip(PlayerController playerController, int deckNo, int shipID)
    {
        ShipController shipController = shipControllers[shipID];
        playerController.Initialize(shipController);
        shipController.Initialize(playerController.playerData, playerController.playerData.shipDatas[deckNo].cardDatas, playerController);
        uiController.UpdatePlayerName(shipID, shipController.playerData.playerName);
    }

    /// <summary>
    /// Called by a player on client to initialize itself to a specific ship. ShipID is passed in to know which ship to initialize.
    /// Only one client is allowed to initialize a single ship.
    /// </summary>
    /// <param name="playerController"></param>
    /// <param name="deckNo"></param>
    public void InitializeClientPlayer(PlayerController playerController, int deckNo)
    {
        isClient = playerController.isClient;

        if (playerController.isClient && playerController.isLocalPlayer)
        {
            InitializePlayerShip(playerController, deckNo, 0);
        }
        else if (playerController.isClient)
        {
            InitializePlayerShip(playerController, deckNo, 1);
        }
        else
        {
            Debug.LogWarning("MatchSceneController.InitializeClientPlayer called on the server");
        }

        bool alreadyExists = false;
        for (int i = 0; i < playerControllers.Count; i++)
        {
            if (playerControllers[i] == playerController)
            {
                alreadyExists = true;
            }
        }

        if (!alreadyExists)
        {
            playerControllers.Add(playerController);
        }
        else
        {
            Debug.LogWarning("MatchSceneController.InitializeClientPlayer() attempting to add an existing player into the match");
        }
    }

    public void InitializeServerPlayer(PlayerController playerController, int deckNo)
    {
        Debug.Log("MatchSceneController.InitializeServerPlayer()");

        // isServer is set before the status check, so it is true even when the join is refused.
        isServer = true;
        // If the game is not waiting for players to join, don't allow new players to join

        if (matchStateController.status != MatchStatus.Ready)
        {
            Debug.LogWarning("Can't accept new player into match since match status is: " + matchStateController.status);
            return;
        }

        // Assume server has room for 2 players for now, initialized from matchmaking which will guarantee correct number
        // of players per room
        bool bFoundShip = false;
        bool bShipID1 = false;
        // Seats are filled in index order. A player already seated on any ship returns before
        // being seated again or added to the list.
        for (int i = 0; i < shipControllers.Length; i++)
        {
            // Make sure this player was not already initialized earlier in this scene
            // In case the server is not restarting when players quit the game
            if (shipControllers[i].playerController == playerController)
            {
                Debug.Log("MatchSceneController.InitializeServerPlayer() the player is already initialized in the scene on ship " + i);
                return;
            }

            if (shipControllers[i].playerController == null)
            {
                InitializePlayerShip(playerController, deckNo, i);
                bFoundShip = true;

                if (i == 1)
                {
                    bShipID1 = true;
                }

                break;
            }
        }

        bool alreadyExists = false;
        for (int i = 0; i < playerControllers.Count; i++)
        {
            if (playerControllers[i] == playerController)
            {
                alreadyExists = true;
            }
        }

        if (!alreadyExists)
        {
            playerControllers.Add(playerController);
        }
        else
        {
            Debug.LogWarning("MatchSceneController.InitializeServerPlayer() attempting to add an existing player into the match");
        }

        // Seats fill in order, so filling ship 1 means both seats are taken. Only then does the
        // match initialise.
        if (bFoundShip && bShipID1)
        {
            matchStateController.InitializeMatch();
        }

        if (!bFoundShip)
        {
            Debug.Log("MatchSceneController.InitializeServerPlayer() Server Initialization of Player failed. Maybe too many players are connected to server?");
        }

        // Extra players are only logged. They stay in the list without a ship.
        if (playerControllers.Count > GameConstants.PLAYERS_PER_MATCH)
        {
            Debug.Log("Too many players connected to the server! There are: " + playerControllers.Count);
        }
    }

    public void ResetForOvertime()
    {
        for (int i = 0; i < shipControllers.Length; i++)
        {
            shipControllers[i].ResetForOvertime();
        }
    }

    public void RemovePlayer(PlayerController playerController)
    {
        Debug.Log("MatchSceneController - player has disconnected isClient " + playerController.isClient + " isLocalPlayer " + playerController.isLocalPlayer + " isServer " + playerController.isServer);
        playerControllers.Remove(playerController);

        // The message appears only for a remote player leaving during regulation or overtime.
        if (playerController.isClient && !playerController.isLocalPlayer && matchStateController)
        {
            if (matchStateController.status == MatchStatus.Regulation || matchStateController.status == MatchStatus.Overtime)
            {
                uiController.UpdateMessage("A Player has disconnected");
            }
        }
    }

    public void StartMatch()
    {
        for (int i = 0; i < shipControllers.Length; i++)
        {
            shipControllers[i].StartMatch();
        }

        lightningTimer = GameConstants.LIGHTNING_DELAY; 
    }

   
    void Update()
    {
    }

    
    void TurnOnLightning()
    {
        // Only create this if we need to show it on server or other client
        if (!lightningObj)
        {
            lightningObj = Instantiate(lightningPrefab);
            lightningObj.transform.position = new Vector3(0, 0.35f, -30.0f);
            lightningController = lightningObj.GetComponent<LightController>();
            lightningController.Initialize(null, null, -1, 0, isServer);
        }
        lightningController.TurnOn(GameConstants.LIGHTNING_DURATION, false, true);
    }

    /// <summary>
    /// In Client or Host builds this only logs an error and then carries on with the reset.
    /// </summary>
    public IEnumerator InitiateResetServer()
    {
        if (GameConstants.BUILD_MODE == BuildMode.Client)
        {
            Debug.LogError("MatchSceneController.InitiateResetServer() is in Client Mode");
        }
        else if (GameConstants.BUILD_MODE == BuildMode.Host)
        {
            Debug.LogError("MatchSceneController.InitiateResetServer() is in Host Mode");
        }

        // as a test have the server notify playfab to remove players as well
        // The server can only launch a new game after all the players are disconnected
        yield return StartCoroutine(GameNetworkManager.instance.RemovePlayersFromPlayFabAndReset());

        Debug.Log("Waiting to Reset Server...");

        // now wait till the server players disconnect
        float waitForClientDCStartTime = Time.time;
        // This polls every 0.1 s for up to 13.5 s, leaving early once every connection is closed.
        while ((Time.time - waitForClientDCStartTime) < GameConstants.MATCH_ENDED_SERVER_DISCONNECT_DELAY)
        {
            // Make sure no clients are left in the list of active connections
            if (NetworkServer.connections.All(c => c == null || !c.isConnected))
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        // If there are any players connected, make them exit the game by disconnecting
        if (GameConstants.BUILD_MODE == BuildMode.Offline && playerControllers.Count > 0)
        {
            Debug.Log("(Svr) disconnecting all clients");
            foreach (NetworkConnection conn in NetworkServer.connections)
            {
                // this may not be needed
                if (conn != null && conn.isConnected)
                {
                    conn.Disconnect();
                }
            }
        }

        Debug.Log("Resetting Server...");

        // Reinitialize all variables that should be cleared when starting new game
        // such as ships
        ResetMatchScene();
        matchStateController.ResetMatch();
    }

    public void ResetServer()
    {
        Debug.Log("Starting Server");

        GameNetworkManager networkManager = GameNetworkManager.instance;
        // Does nothing if a client or server is still active.
        if (!NetworkClient.active && !NetworkServer.active)
        {
            networkManager.StartServer();
        }
    }

    public void ShowSpeedUpIcon(bool isShow) {
        // The icon is created on first show and only toggled after that. Hiding it before it has
        // been created does nothing.
        if (isShow)
        {
            if (speedUpObj == null)
            {
                speedUpObj = Instantiate(speedUpPrefab);
                speedUpObj.transform.position = new Vector3(0, 0.35f, -50.0f);
            }

            speedUpObj.SetActive(true);
        }
        else if (speedUpObj != null)
        {
            speedUpObj.SetActive(false);
        }
    }

    public bool IsShowingSpeedUpIcon() {
        // A destroyed object converts to false, so this returns false and does not throw.
        return ((speedUpObj) && speedUpObj.activeSelf);
    }

    IEnumerator RemoveSpeedUpIconWithDelay()
    {
        yield return new WaitForSeconds(5.0f);

        if (speedUpObj != null)
        {
            speedUpObj.SetActive(false);
        }
    }
}
