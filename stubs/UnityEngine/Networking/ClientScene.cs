// Stand-in for Unity's UNet ClientScene (UnityEngine.Networking): the client's side of the objects: Ready / AddPlayer
// requests, the spawned objects by netId (prefab copies made from registered prefabs, scene objects matched by their
// hierarchy path; a host's own client starts the server's objects themselves), RPCs, SyncLists, SyncVar updates,
// destroys.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public static class ClientScene
	{
		internal static readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static bool s_IsReady;
		static NetworkConnection s_ReadyConnection;

		internal static NetworkConnection readyConnection { get { return s_ReadyConnection; } }

		// Asks the server for the objects; from then on the client gets spawns, RPCs and state.
		public static bool Ready(NetworkConnection conn)
		{
			if (s_IsReady)
			{
				Debug.LogError("A connection has already been set as ready. There can only be one.");
				return false;
			}
			if (conn == null)
			{
				Debug.LogError("Ready() called with invalid connection object: conn=null");
				return false;
			}
			NetworkWriter writer = new NetworkWriter();
			writer.Write(NetMsgId.Ready);
			conn.SendBytes(writer.ToArray());
			s_IsReady = true;
			s_ReadyConnection = conn;
			conn.isReady = true;
			return true;
		}

		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
		{
			if (readyConn == null) readyConn = s_ReadyConnection;
			if (readyConn == null)
			{
				Debug.LogError("AddPlayer: no connection; call ClientScene.Ready(conn) first");
				return false;
			}
			if (!s_IsReady && !Ready(readyConn)) return false;
			NetworkWriter writer = new NetworkWriter();
			writer.Write(NetMsgId.AddPlayer);
			writer.Write(playerControllerId);
			return readyConn.SendBytes(writer.ToArray());
		}

		// By the prefab's name, unless its NetworkIdentity already has an asset id; Instantiate copies the id.
		internal static void RegisterPrefab(GameObject prefab)
		{
			NetworkIdentity uv = prefab.GetComponent<NetworkIdentity>();
			if (uv == null)
			{
				Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component");
				return;
			}
			if (string.IsNullOrEmpty(uv.assetId)) uv.assetId = prefab.name;
			s_Prefabs[uv.assetId] = prefab;
		}

		internal static void RegisterSystemHandlers(NetworkClient client)
		{
			client.RegisterHandler(NetMsgId.ObjectSpawn, m => OnSpawn(m, false));
			client.RegisterHandler(NetMsgId.ObjectSpawnScene, m => OnSpawn(m, true));
			client.RegisterHandler(NetMsgId.ObjectDestroy, OnObjectDestroy);
			client.RegisterHandler(NetMsgId.UpdateVars, OnUpdateVars);
			client.RegisterHandler(NetMsgId.Rpc, OnRpc);
			client.RegisterHandler(NetMsgId.SyncList, OnSyncList);
			client.RegisterHandler(NetMsgId.CRC, m => NetworkCRC.Validate(m.reader));
		}

		static void OnSpawn(NetworkMessage m, bool scene)
		{
			NetworkInstanceId netId = m.reader.ReadNetworkId();
			string key = m.reader.ReadString();
			bool owner = m.reader.ReadBoolean();
			NetworkIdentity uv;
			if (scene)
			{
				uv = Object.FindObjectsOfType<NetworkIdentity>().FirstOrDefault(u => string.IsNullOrEmpty(u.assetId) && NetworkIdentity.PathOf(u.transform) == key);
			}
			else
			{
				GameObject prefab;
				if (!s_Prefabs.TryGetValue(key, out prefab))
				{
					Debug.LogError("Failed to spawn server object, did you forget to set the NetworkManager's playerPrefab? assetId=" + key + " netId=" + netId);
					return;
				}
				uv = Object.Instantiate(prefab).GetComponent<NetworkIdentity>();
			}
			if (uv == null)
			{
				Debug.LogError("Spawn: no object for " + key + " netId=" + netId);
				return;
			}
			objects[netId.Value] = uv;
			uv.StartOnClient(netId, owner, m.reader);
		}

		// A host's own client: the server's object is its object too.
		internal static void StartLocalObject(NetworkIdentity uv, bool owner)
		{
			objects[uv.netId.Value] = uv;
			uv.StartOnClient(uv.netId, owner, null);
		}

		static void OnObjectDestroy(NetworkMessage m)
		{
			NetworkInstanceId netId = m.reader.ReadNetworkId();
			NetworkIdentity uv;
			if (!objects.TryGetValue(netId.Value, out uv)) return;
			objects.Remove(netId.Value);
			if (uv != null) Object.Destroy(uv.gameObject);
		}

		static void OnUpdateVars(NetworkMessage m)
		{
			NetworkIdentity uv = Find(m.reader.ReadNetworkId(), "sync");
			if (uv != null) uv.Deserialize(m.reader, false);
		}

		// RPC: packed hash, netId, arguments (as the generated Call functions write them).
		static void OnRpc(NetworkMessage m)
		{
			int hash = (int)m.reader.ReadPackedUInt32();
			NetworkIdentity uv = Find(m.reader.ReadNetworkId(), "RPC");
			if (uv != null) uv.HandleInvoke(NetworkBehaviour.InvokeKind.ClientRpc, hash, m.reader);
		}

		// SyncList: netId, packed hash, then the list's operation.
		static void OnSyncList(NetworkMessage m)
		{
			NetworkIdentity uv = Find(m.reader.ReadNetworkId(), "SyncList");
			int hash = (int)m.reader.ReadPackedUInt32();
			if (uv != null) uv.HandleInvoke(NetworkBehaviour.InvokeKind.SyncList, hash, m.reader);
		}

		static NetworkIdentity Find(NetworkInstanceId netId, string what)
		{
			NetworkIdentity uv;
			if (objects.TryGetValue(netId.Value, out uv) && uv != null) return uv;
			Debug.LogWarning("Did not find target for " + what + " message for " + netId);
			return null;
		}

		internal static void OnIdentityDestroyed(NetworkIdentity uv)
		{
			NetworkIdentity known;
			if (objects.TryGetValue(uv.netId.Value, out known) && ReferenceEquals(known, uv)) objects.Remove(uv.netId.Value);
		}

		internal static void OnConnectionLost(NetworkConnection conn)
		{
			if (s_ReadyConnection != conn) return;
			s_IsReady = false;
			s_ReadyConnection = null;
		}

		// When the client stops: its copies of spawned objects are destroyed, scene objects and a host's objects stay.
		internal static void DestroyAllClientObjects()
		{
			foreach (NetworkIdentity uv in objects.Values.ToArray())
			{
				if (uv != null && !string.IsNullOrEmpty(uv.assetId) && !uv.isServer)
				{
					objects.Remove(uv.netId.Value);
					Object.Destroy(uv.gameObject);
				}
			}
			Shutdown();
		}

		internal static void Shutdown()
		{
			foreach (NetworkIdentity uv in objects.Values.ToArray())
				if (uv != null) uv.ResetClientState();
			objects.Clear();
			s_IsReady = false;
			s_ReadyConnection = null;
		}
	}
}
