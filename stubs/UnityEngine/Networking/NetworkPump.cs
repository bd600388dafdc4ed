// Stand-in for Unity's UNet message loop (UnityEngine.Networking, internal): socket threads and in-process links queue
// their events here; EngineHost.EarlyUpdate delivers them on the main thread, then the server sends dirty SyncVars.
using System;
using System.Collections.Concurrent;

namespace UnityEngine.Networking
{
	// UNet's system message ids (user messages start at 48).
	internal static class NetMsgId
	{
		public const short ObjectDestroy = 1;
		public const short Rpc = 2;
		public const short ObjectSpawn = 3;
		public const short Command = 5;
		public const short UpdateVars = 8;
		public const short SyncList = 9;
		public const short ObjectSpawnScene = 10;
		public const short CRC = 14;
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Ready = 35;
		public const short AddPlayer = 37;
	}

	internal static class NetworkPump
	{
		internal enum Kind { Connect, Data, Disconnect }

		struct Event
		{
			public NetworkConnection conn;
			public Kind kind;
			public byte[] data;
		}

		static readonly ConcurrentQueue<Event> s_Events = new ConcurrentQueue<Event>();

		internal static void Attach()
		{
			EngineHost.EarlyUpdate -= Pump;
			EngineHost.EarlyUpdate += Pump;
		}

		// Any thread. data: msgType (2 bytes) and the message body.
		internal static void Enqueue(NetworkConnection conn, Kind kind, byte[] data = null)
		{
			s_Events.Enqueue(new Event { conn = conn, kind = kind, data = data });
		}

		// Only the events queued before this frame's pump began: replies queued by the handlers wait for the next frame.
		static void Pump()
		{
			Event e;
			for (int n = s_Events.Count; n > 0 && s_Events.TryDequeue(out e); n--)
			{
				try
				{
					Deliver(e);
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			}
			if (NetworkServer.active) NetworkServer.SendDirtyObjects();
		}

		static void Deliver(Event e)
		{
			NetworkConnection conn = e.conn;
			if (conn.disposed) return;
			if (e.kind == Kind.Data)
			{
				byte[] body = new byte[e.data.Length - 2];
				Buffer.BlockCopy(e.data, 2, body, 0, body.Length);
				NetworkMessage msg = new NetworkMessage { msgType = (short)(e.data[0] | e.data[1] << 8), conn = conn, reader = new NetworkReader(body) };
				if (conn.client != null) conn.client.Dispatch(msg);
				else NetworkServer.Dispatch(msg);
			}
			else if (e.kind == Kind.Connect)
			{
				if (conn.client != null) conn.client.OnConnected();
				else NetworkServer.OnConnected(conn);
			}
			else if (!conn.disconnectHandled)
			{
				conn.disconnectHandled = true;
				conn.isConnected = false;
				if (conn.client != null) conn.client.OnDisconnected();
				else NetworkServer.OnDisconnected(conn);
			}
		}
	}
}
