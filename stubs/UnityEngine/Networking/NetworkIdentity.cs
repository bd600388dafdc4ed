// Stand-in for Unity's UNet NetworkIdentity (UnityEngine.Networking): marks a networked object and holds its netId,
// its role flags on this peer (server, client, local player, authority), its owner connection and, for a prefab, the
// asset id that clients make copies by; it starts, serialises and invokes the NetworkBehaviours on its object.
using System;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		[SerializeField] string m_AssetId;

		NetworkInstanceId m_NetId;
		bool m_IsServer;
		bool m_IsClient;
		bool m_IsLocalPlayer;
		bool m_HasAuthority;
		NetworkConnection m_ConnectionToClient;
		NetworkBehaviour[] m_Behaviours = new NetworkBehaviour[0];
		float m_LastSyncTime;

		internal string scenePath;              // set on the server for a scene object: how clients find theirs
		internal short playerControllerId = -1;

		public NetworkInstanceId netId { get { return m_NetId; } }
		public bool isServer { get { return m_IsServer && NetworkServer.active; } }
		public bool isClient { get { return m_IsClient; } }
		public bool isLocalPlayer { get { return m_IsLocalPlayer; } }
		public bool hasAuthority { get { return m_HasAuthority; } }
		public NetworkConnection connectionToClient { get { return m_ConnectionToClient; } }

		internal string assetId { get { return m_AssetId; } set { m_AssetId = value; } }

		internal static string PathOf(Transform t)
		{
			string path = t.name;
			for (Transform p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
			return path;
		}

		internal void SetOwner(NetworkConnection conn, short controllerId)
		{
			m_ConnectionToClient = conn;
			playerControllerId = controllerId;
		}

		internal void StartOnServer(NetworkInstanceId id)
		{
			m_NetId = id;
			m_IsServer = true;
			m_HasAuthority = m_ConnectionToClient == null;
			m_Behaviours = GetComponents<NetworkBehaviour>();
		}

		internal void InvokeStartServer()
		{
			foreach (NetworkBehaviour b in m_Behaviours) Hook(b.OnStartServer);
		}

		// state: the server's OnSerialize(initialState) output, or null for a host's own client (the object is the
		// server's own).
		internal void StartOnClient(NetworkInstanceId id, bool owner, NetworkReader state)
		{
			m_NetId = id;
			m_IsClient = true;
			if (state != null)
			{
				m_Behaviours = GetComponents<NetworkBehaviour>();
				Deserialize(state, true);
			}
			if (owner)
			{
				m_HasAuthority = true;
				m_IsLocalPlayer = true;
			}
			foreach (NetworkBehaviour b in m_Behaviours) Hook(b.OnStartClient);
			if (m_IsLocalPlayer)
				foreach (NetworkBehaviour b in m_Behaviours) Hook(b.OnStartLocalPlayer);
		}

		static void Hook(Action hook)
		{
			try
			{
				hook();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal void Serialize(NetworkWriter writer, bool initialState)
		{
			foreach (NetworkBehaviour b in m_Behaviours) b.OnSerialize(writer, initialState);
		}

		internal void Deserialize(NetworkReader reader, bool initialState)
		{
			foreach (NetworkBehaviour b in m_Behaviours) b.OnDeserialize(reader, initialState);
		}

		// A behaviour has dirty SyncVars and the shortest send interval among the dirty ones has passed.
		internal bool IsSyncDue(float now)
		{
			float interval = float.MaxValue;
			foreach (NetworkBehaviour b in m_Behaviours)
				if (b.m_SyncVarDirtyBits != 0) interval = Math.Min(interval, b.GetNetworkSendInterval());
			return interval != float.MaxValue && now - m_LastSyncTime >= interval;
		}

		internal void ClearDirtyBits(float now)
		{
			foreach (NetworkBehaviour b in m_Behaviours) b.ClearAllDirtyBits();
			m_LastSyncTime = now;
		}

		// Runs the Command, RPC or SyncList delegate registered under hash on the behaviour of its class.
		internal void HandleInvoke(NetworkBehaviour.InvokeKind kind, int hash, NetworkReader reader)
		{
			Type invokeClass;
			NetworkBehaviour.CmdDelegate invoke;
			if (!NetworkBehaviour.GetInvoker(kind, hash, out invokeClass, out invoke))
			{
				Debug.LogError("Found no receiver for incoming " + kind + " [" + hash + "] on " + name + ", the server and client should have the same NetworkBehaviour instances [netId=" + netId + "].");
				return;
			}
			foreach (NetworkBehaviour b in m_Behaviours)
			{
				if (invokeClass.IsInstanceOfType(b))
				{
					invoke(b, reader);
					return;
				}
			}
			Debug.LogError("Found no behaviour " + invokeClass.Name + " for incoming " + kind + " [" + hash + "] on " + name + " [netId=" + netId + "].");
		}

		internal void ResetServerState()
		{
			m_IsServer = false;
			m_ConnectionToClient = null;
			playerControllerId = -1;
			scenePath = null;
			if (!m_IsClient)
			{
				m_NetId = new NetworkInstanceId();
				m_HasAuthority = false;
			}
		}

		internal void ResetClientState()
		{
			m_IsClient = false;
			m_IsLocalPlayer = false;
			m_HasAuthority = m_IsServer && m_ConnectionToClient == null;
			if (!m_IsServer) m_NetId = new NetworkInstanceId();
		}

		void OnDestroy()
		{
			NetworkServer.OnIdentityDestroyed(this);
			ClientScene.OnIdentityDestroyed(this);
		}
	}
}
