// Stand-in for Unity's UNet NetworkBehaviour (UnityEngine.Networking): the base of networked scripts: role flags from
// its NetworkIdentity, SyncVar dirty bits, sending Commands and RPCs as the generated Call functions write them, and
// the registry of the generated Command / RPC / SyncList invoke delegates by hash.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		internal enum InvokeKind { Command, ClientRpc, SyncList }

		struct Invoker
		{
			public InvokeKind kind;
			public Type invokeClass;
			public CmdDelegate invoke;
		}

		static readonly Dictionary<int, Invoker> s_Invokers = new Dictionary<int, Invoker>();

		internal uint m_SyncVarDirtyBits;
		NetworkIdentity m_MyView;

		NetworkIdentity myView
		{
			get
			{
				if (m_MyView == null) m_MyView = GetComponent<NetworkIdentity>();
				return m_MyView;
			}
		}

		public bool isServer { get { return myView != null && myView.isServer; } }
		public bool isClient { get { return myView != null && myView.isClient; } }
		public bool isLocalPlayer { get { return myView != null && myView.isLocalPlayer; } }
		public bool hasAuthority { get { return myView != null && myView.hasAuthority; } }
		public NetworkInstanceId netId { get { return myView == null ? new NetworkInstanceId() : myView.netId; } }

		protected uint syncVarDirtyBits { get { return m_SyncVarDirtyBits; } }

		public void SetDirtyBit(uint dirtyBit) { m_SyncVarDirtyBits |= dirtyBit; }

		public void ClearAllDirtyBits() { m_SyncVarDirtyBits = 0; }

		// What a [SyncVar] setter does: a changed value marks its bit, and the server sends it at the next interval.
		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
			SetDirtyBit(dirtyBit);
			fieldValue = value;
		}

		// writer: size placeholder (short), msgType 5, packed hash, netId, arguments.
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (!isLocalPlayer && !hasAuthority)
			{
				Debug.LogWarning("Trying to send command for object without authority: " + cmdName);
				return;
			}
			NetworkConnection conn = ClientScene.readyConnection;
			if (conn == null)
			{
				Debug.LogError("Send command attempted with no client running: " + cmdName);
				return;
			}
			conn.SendBytes(MessageBytes(writer));
		}

		// writer: size placeholder (short), msgType 2, packed hash, netId, arguments; to every ready client.
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer)
			{
				Debug.LogWarning("ClientRpc call on un-spawned object: " + rpcName);
				return;
			}
			NetworkServer.SendToReady(MessageBytes(writer), true);
		}

		static byte[] MessageBytes(NetworkWriter writer)
		{
			byte[] all = writer.ToArray();
			byte[] message = new byte[all.Length - 2];
			Buffer.BlockCopy(all, 2, message, 0, message.Length);
			return message;
		}

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			Register(InvokeKind.Command, invokeClass, cmdHash, func);
		}

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			Register(InvokeKind.ClientRpc, invokeClass, cmdHash, func);
		}

		protected static void RegisterSyncListDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			Register(InvokeKind.SyncList, invokeClass, cmdHash, func);
		}

		static void Register(InvokeKind kind, Type invokeClass, int hash, CmdDelegate func)
		{
			lock (s_Invokers)
			{
				s_Invokers[hash] = new Invoker { kind = kind, invokeClass = invokeClass, invoke = func };
			}
		}

		internal static bool GetInvoker(InvokeKind kind, int hash, out Type invokeClass, out CmdDelegate invoke)
		{
			Invoker inv;
			bool found;
			lock (s_Invokers)
			{
				found = s_Invokers.TryGetValue(hash, out inv) && inv.kind == kind;
			}
			invokeClass = found ? inv.invokeClass : null;
			invoke = found ? inv.invoke : null;
			return found;
		}

		// Hooks for scripts; the base ones do nothing, as in UNet.
		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }

		// Without SyncVars a behaviour writes only an empty dirty mask in updates.
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			if (!initialState) writer.WritePackedUInt32(0);
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (!initialState) reader.ReadPackedUInt32();
		}

		public virtual int GetNetworkChannel()
		{
			NetworkSettingsAttribute settings = GetType().GetCustomAttribute<NetworkSettingsAttribute>(true);
			return settings == null ? 0 : settings.channel;
		}

		public virtual float GetNetworkSendInterval()
		{
			NetworkSettingsAttribute settings = GetType().GetCustomAttribute<NetworkSettingsAttribute>(true);
			return settings == null ? 0.1f : settings.sendInterval;
		}
	}
}
