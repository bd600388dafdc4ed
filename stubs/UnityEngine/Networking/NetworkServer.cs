// Stand-in for Unity's UNet NetworkServer (UnityEngine.Networking): listens on TCP at the loopback address, keeps the
// connections (index == connectionId; slot 0 is a host's own client), dispatches their messages to the registered
// handlers, spawns the networked objects on ready clients, runs Commands and sends RPCs, SyncLists, SyncVars, destroys.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		static TcpListener s_Listener;
		static int s_Generation;
		static uint s_NextNetId = 1;
		static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection> { null };
		static readonly ReadOnlyCollection<NetworkConnection> s_ConnectionsView = s_Connections.AsReadOnly();
		static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();

		// The spawned objects by netId, in spawn order.
		internal static readonly SortedDictionary<uint, NetworkIdentity> objects = new SortedDictionary<uint, NetworkIdentity>();

		public static bool active { get; private set; }

		public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ConnectionsView; } }

		internal static int generation { get { return s_Generation; } }

		public static bool Listen(int serverPort)
		{
			if (active)
			{
				Debug.LogWarning("NetworkServer.Listen: the server is already listening");
				return true;
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, serverPort);
			try
			{
				listener.Start();
			}
			catch (SocketException e)
			{
				Debug.LogError("NetworkServer: cannot listen on port " + serverPort + ": " + e.Message);
				return false;
			}
			s_Listener = listener;
			active = true;
			RegisterHandler(NetMsgId.Command, OnCommandMessage);
			NetworkCRC.Prepare();
			NetworkPump.Attach();
			int gen = s_Generation;
			new Thread(() => AcceptLoop(listener, gen)) { IsBackground = true, Name = "UNet accept" }.Start();
			Debug.Log("NetworkServer listening on " + listener.LocalEndpoint);
			return true;
		}

		static void AcceptLoop(TcpListener listener, int gen)
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (System.ObjectDisposedException)
				{
					return;
				}
				catch (System.InvalidOperationException)
				{
					return;
				}
				tcp.NoDelay = true;
				NetworkConnection conn = new NetworkConnection { address = tcp.Client.RemoteEndPoint.ToString(), serverGeneration = gen };
				NetworkPump.Enqueue(conn, NetworkPump.Kind.Connect);
				conn.Attach(tcp);
			}
		}

		// Closes every connection (without callbacks) and forgets handlers and spawned objects.
		public static void Shutdown()
		{
			if (s_Listener != null)
			{
				s_Listener.Stop();
				s_Listener = null;
			}
			foreach (NetworkConnection conn in s_Connections)
			{
				if (conn == null) continue;
				conn.disposed = true;
				conn.Close();
			}
			foreach (NetworkIdentity uv in objects.Values.ToArray())
				if (uv != null) uv.ResetServerState();
			objects.Clear();
			s_Connections.Clear();
			s_Connections.Add(null);
			s_Handlers.Clear();
			active = false;
			s_Generation++;
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			s_Handlers[msgType] = handler;
		}

		// Spawns the player on every ready client; the copy on conn's client is its local player.
		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			NetworkIdentity uv = player.GetComponent<NetworkIdentity>();
			if (uv == null)
			{
				Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player.name);
				return false;
			}
			if (string.IsNullOrEmpty(uv.assetId))
			{
				Debug.LogError("AddPlayer: " + player.name + " is not an instance of a registered prefab (the NetworkManager's playerPrefab)");
				return false;
			}
			if (!active)
			{
				Debug.LogError("AddPlayer: the server is not active");
				return false;
			}
			if (conn.playerObjects.Exists(p => p != null && p.playerControllerId == playerControllerId))
			{
				Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use on connection " + conn.connectionId);
				return false;
			}
			uv.SetOwner(conn, playerControllerId);
			conn.playerObjects.Add(uv);
			SpawnObject(uv);
			return true;
		}

		// The scene's objects with a NetworkIdentity (not prefab instances), in the order of their hierarchy paths, so
		// that every peer that built the same scene matches them.
		public static bool SpawnObjects()
		{
			if (!active) return false;
			List<NetworkIdentity> found = new List<NetworkIdentity>();
			foreach (NetworkIdentity uv in Object.FindObjectsOfType<NetworkIdentity>())
				if (string.IsNullOrEmpty(uv.assetId) && !objects.ContainsValue(uv)) found.Add(uv);
			foreach (NetworkIdentity uv in found.OrderBy(u => NetworkIdentity.PathOf(u.transform), System.StringComparer.Ordinal))
			{
				uv.scenePath = NetworkIdentity.PathOf(uv.transform);
				SpawnObject(uv);
			}
			return true;
		}

		// Sends conn everything spawned so far; from now on it gets spawns, RPCs and state updates.
		public static void SetClientReady(NetworkConnection conn)
		{
			if (conn.isReady) return;
			conn.isReady = true;
			foreach (NetworkIdentity uv in objects.Values.ToArray()) SendSpawn(uv, conn);
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (NetworkIdentity uv in conn.playerObjects.ToArray())
				if (uv != null) Object.Destroy(uv.gameObject);
		}

		static void SpawnObject(NetworkIdentity uv)
		{
			uv.StartOnServer(new NetworkInstanceId(s_NextNetId++));
			objects[uv.netId.Value] = uv;
			uv.InvokeStartServer();
			foreach (NetworkConnection conn in s_Connections)
				if (conn != null && conn.isReady) SendSpawn(uv, conn);
			uv.ClearDirtyBits(Time.time);
		}

		// netId, the prefab's asset id or the scene path, the owner flag, then the behaviours' OnSerialize(initialState).
		// A host's own client has the object already: it starts there at once, as in UNet.
		static void SendSpawn(NetworkIdentity uv, NetworkConnection conn)
		{
			if (conn.isLocal)
			{
				if (!conn.localPeer.disposed) ClientScene.StartLocalObject(uv, uv.connectionToClient == conn);
				return;
			}
			bool scene = uv.scenePath != null;
			NetworkWriter writer = new NetworkWriter();
			writer.Write(scene ? NetMsgId.ObjectSpawnScene : NetMsgId.ObjectSpawn);
			writer.Write(uv.netId);
			writer.Write(scene ? uv.scenePath : uv.assetId);
			writer.Write(uv.connectionToClient == conn);
			uv.Serialize(writer, true);
			conn.SendBytes(writer.ToArray());
		}

		// To every ready connection; a host's own client shares the server's objects, so state goes only to the others.
		internal static void SendToReady(byte[] message, bool includeLocal)
		{
			foreach (NetworkConnection conn in s_Connections)
				if (conn != null && conn.isReady && (includeLocal || !conn.isLocal)) conn.SendBytes(message);
		}

		internal static void SendDirtyObjects()
		{
			float now = Time.time;
			foreach (NetworkIdentity uv in objects.Values.ToArray())
			{
				if (uv == null || !uv.IsSyncDue(now)) continue;
				NetworkWriter writer = new NetworkWriter();
				writer.Write(NetMsgId.UpdateVars);
				writer.Write(uv.netId);
				uv.Serialize(writer, false);
				uv.ClearDirtyBits(now);
				SendToReady(writer.ToArray(), false);
			}
		}

		internal static void OnIdentityDestroyed(NetworkIdentity uv)
		{
			NetworkIdentity known;
			if (!objects.TryGetValue(uv.netId.Value, out known) || !ReferenceEquals(known, uv)) return;
			objects.Remove(uv.netId.Value);
			if (uv.connectionToClient != null) uv.connectionToClient.playerObjects.RemoveAll(p => ReferenceEquals(p, uv));
			NetworkWriter writer = new NetworkWriter();
			writer.Write(NetMsgId.ObjectDestroy);
			writer.Write(uv.netId);
			SendToReady(writer.ToArray(), false);
		}

		// Command: packed hash, netId, arguments. Only the connection that owns the object may send one.
		static void OnCommandMessage(NetworkMessage netMsg)
		{
			int cmdHash = (int)netMsg.reader.ReadPackedUInt32();
			NetworkInstanceId netId = netMsg.reader.ReadNetworkId();
			NetworkIdentity uv;
			if (!objects.TryGetValue(netId.Value, out uv) || uv == null)
			{
				Debug.LogWarning("Instance not found when handling Command message [netId=" + netId + "]");
				return;
			}
			if (uv.connectionToClient != netMsg.conn)
			{
				Debug.LogWarning("Command for object without authority [netId=" + netId + "] from connection " + netMsg.conn.connectionId);
				return;
			}
			uv.HandleInvoke(NetworkBehaviour.InvokeKind.Command, cmdHash, netMsg.reader);
		}

		internal static void OnConnected(NetworkConnection conn)
		{
			if (!active || conn.serverGeneration != s_Generation)
			{
				conn.disposed = true;
				conn.Close();
				return;
			}
			conn.isConnected = true;
			if (conn.isLocal)
			{
				conn.connectionId = 0;
				s_Connections[0] = conn;
			}
			else
			{
				conn.connectionId = s_Connections.Count;
				s_Connections.Add(conn);
				NetworkCRC.SendTable(conn);
			}
			Invoke(NetMsgId.Connect, conn);
		}

		internal static void OnDisconnected(NetworkConnection conn)
		{
			if (conn.connectionId < 0 || conn.connectionId >= s_Connections.Count || s_Connections[conn.connectionId] != conn) return;
			Invoke(NetMsgId.Disconnect, conn);
			s_Connections[conn.connectionId] = null;
			conn.disposed = true;
			conn.Close();
		}

		static void Invoke(short msgType, NetworkConnection conn)
		{
			NetworkMessageDelegate handler;
			if (s_Handlers.TryGetValue(msgType, out handler))
				handler(new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(new byte[0]) });
		}

		internal static void Dispatch(NetworkMessage msg)
		{
			NetworkMessageDelegate handler;
			if (s_Handlers.TryGetValue(msg.msgType, out handler)) handler(msg);
			else Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId);
		}
	}
}
