// Stand-in for Unity's UNet NetworkManager (UnityEngine.Networking): starts and stops a server, a client or a host
// (both, the client in process) and calls the virtual callbacks with UNet's default behaviour. UNet's
// DontDestroyOnLoad happens in StartServer / StartClient (not Awake: GameNetworkManager declares its own Awake, and
// Unity calls only the most derived one). Destroying the manager's object stops what it started.
namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public GameObject playerPrefab;
		public bool autoCreatePlayer = true;
		public bool useWebSockets;          // accepted; one TCP transport serves both modes
		public bool dontDestroyOnLoad = true;
		public NetworkClient client;

		ConnectionConfig m_ConnectionConfig = new ConnectionConfig();
		bool m_ServerStarted;

		public ConnectionConfig connectionConfig { get { return m_ConnectionConfig; } }

		// Listens on the loopback address at networkPort, then starts the scene's networked objects.
		public bool StartServer()
		{
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
			if (!NetworkServer.Listen(networkPort))
			{
				Debug.LogError("StartServer listen failed.");
				return false;
			}
			m_ServerStarted = true;
			if (playerPrefab != null) ClientScene.RegisterPrefab(playerPrefab);
			NetworkServer.RegisterHandler(NetMsgId.Connect, m => OnServerConnect(m.conn));
			NetworkServer.RegisterHandler(NetMsgId.Disconnect, m => OnServerDisconnect(m.conn));
			NetworkServer.RegisterHandler(NetMsgId.Ready, m => OnServerReady(m.conn));
			NetworkServer.RegisterHandler(NetMsgId.AddPlayer, m => OnServerAddPlayer(m.conn, m.reader.ReadInt16()));
			OnStartServer();
			NetworkServer.SpawnObjects();
			return true;
		}

		// Connects to networkAddress:networkPort; OnClientConnect or (failing) OnClientDisconnect follows.
		public NetworkClient StartClient()
		{
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
			client = NewClient();
			client.Connect(networkAddress, networkPort);
			OnStartClient(client);
			return client;
		}

		public virtual NetworkClient StartHost()
		{
			if (!StartServer()) return null;
			client = NewClient();
			client.ConnectLocalServer();
			OnStartClient(client);
			return client;
		}

		NetworkClient NewClient()
		{
			if (playerPrefab != null) ClientScene.RegisterPrefab(playerPrefab);
			NetworkClient c = new NetworkClient();
			c.RegisterHandler(NetMsgId.Connect, m => OnClientConnect(m.conn));
			c.RegisterHandler(NetMsgId.Disconnect, m => OnClientDisconnect(m.conn));
			return c;
		}

		public void StopServer()
		{
			m_ServerStarted = false;
			if (!NetworkServer.active) return;
			OnStopServer();
			NetworkServer.Shutdown();
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null)
			{
				client.Disconnect();
				client.Shutdown();
				client = null;
			}
			ClientScene.DestroyAllClientObjects();
		}

		protected void OnDestroy()
		{
			if (m_ServerStarted) StopServer();
			if (client != null) StopClient();
		}

		public virtual void OnServerConnect(NetworkConnection conn)
		{
			Debug.Log("NetworkManager: connection " + conn.connectionId + " (" + conn.address + ") connected");
		}

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
		}

		public virtual void OnServerReady(NetworkConnection conn)
		{
			NetworkServer.SetClientReady(conn);
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
				return;
			}
			if (playerPrefab.GetComponent<NetworkIdentity>() == null)
			{
				Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab.");
				return;
			}
			GameObject player = Instantiate(playerPrefab);
			NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		}

		public virtual void OnClientConnect(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			if (autoCreatePlayer) ClientScene.AddPlayer(conn, 0);
		}

		// Stops the client whose connection this was; a client that a derived manager started since (a retry) runs on.
		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			if (client != null && client.connection == conn) StopClient();
		}

		public virtual void OnStartServer()
		{
			Debug.Log("NetworkManager: server started on port " + networkPort);
		}

		public virtual void OnStopServer()
		{
			Debug.Log("NetworkManager: server stopped");
		}

		public virtual void OnStartClient(NetworkClient client)
		{
			Debug.Log("NetworkManager: client started for " + networkAddress + ":" + networkPort);
		}

		public virtual void OnStopClient()
		{
			Debug.Log("NetworkManager: client stopped");
		}
	}
}
