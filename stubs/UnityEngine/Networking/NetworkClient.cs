// Stand-in for Unity's UNet NetworkClient (UnityEngine.Networking): a client's link to a server, by TCP to
// address:port (connected on a background thread) or, for a host, in process; its message handlers run on the main
// thread. A client whose link fails or closes leaves allClients before its disconnect handler runs.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();
		static bool s_IsActive;

		readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		NetworkConnection m_Connection;

		public static List<NetworkClient> allClients { get { return s_Clients; } }
		public static bool active { get { return s_IsActive; } }

		public NetworkConnection connection { get { return m_Connection; } }
		public bool isConnected { get { return m_Connection != null && m_Connection.isConnected; } }

		public NetworkClient()
		{
			s_Clients.Add(this);
			ClientScene.RegisterSystemHandlers(this);
		}

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			m_Handlers[msgType] = handler;
		}

		// "localhost" and other names are resolved, IPv4 addresses first.
		public void Connect(string serverIp, int serverPort)
		{
			s_IsActive = true;
			NetworkCRC.Prepare();
			NetworkPump.Attach();
			NetworkConnection conn = new NetworkConnection { client = this, connectionId = 1, address = serverIp + ":" + serverPort };
			m_Connection = conn;
			new Thread(() =>
			{
				TcpClient tcp = null;
				string error = "no address";
				try
				{
					foreach (IPAddress ip in Dns.GetHostAddresses(serverIp).OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1))
					{
						TcpClient attempt = new TcpClient(ip.AddressFamily) { NoDelay = true };
						try
						{
							attempt.Connect(ip, serverPort);
							tcp = attempt;
							break;
						}
						catch (SocketException e)
						{
							error = e.Message;
							attempt.Close();
						}
					}
				}
				catch (SocketException e)
				{
					error = e.Message;
				}
				if (tcp == null)
				{
					conn.connectError = error;
					NetworkPump.Enqueue(conn, NetworkPump.Kind.Disconnect);
					return;
				}
				NetworkPump.Enqueue(conn, NetworkPump.Kind.Connect);
				conn.Attach(tcp);
			}) { IsBackground = true, Name = "UNet connect " + conn.address }.Start();
		}

		// A host's own client: connection 0 on the server, messages through the same queues, no socket.
		internal void ConnectLocalServer()
		{
			s_IsActive = true;
			NetworkPump.Attach();
			NetworkConnection serverEnd = new NetworkConnection { address = "localClient", serverGeneration = NetworkServer.generation };
			NetworkConnection clientEnd = new NetworkConnection { client = this, connectionId = 0, address = "localServer" };
			serverEnd.localPeer = clientEnd;
			clientEnd.localPeer = serverEnd;
			m_Connection = clientEnd;
			NetworkPump.Enqueue(serverEnd, NetworkPump.Kind.Connect);
			NetworkPump.Enqueue(clientEnd, NetworkPump.Kind.Connect);
		}

		public bool Send(short msgType, MessageBase msg)
		{
			// Only a missing connection is refused here; UNet also refuses with an error while the
			// client is not yet connected, whereas here a send made before the connect completes
			// goes on to NetworkConnection.Send.
			if (m_Connection == null)
			{
				Debug.LogError("NetworkClient Send with no connection");
				return false;
			}
			return m_Connection.Send(msgType, msg);
		}

		public void Disconnect()
		{
			if (m_Connection != null) m_Connection.Disconnect();
		}

		// Closes the link without callbacks and leaves allClients.
		public void Shutdown()
		{
			if (m_Connection != null)
			{
				m_Connection.disposed = true;
				m_Connection.Close();
			}
			Leave();
		}

		public static void ShutdownAll()
		{
			foreach (NetworkClient c in s_Clients.ToArray()) c.Shutdown();
			s_Clients.Clear();
			s_IsActive = false;
			ClientScene.Shutdown();
		}

		void Leave()
		{
			s_Clients.Remove(this);
			if (s_Clients.Count == 0) s_IsActive = false;
		}

		internal void OnConnected()
		{
			m_Connection.isConnected = true;
			Invoke(NetMsgId.Connect);
		}

		internal void OnDisconnected()
		{
			if (m_Connection.connectError != null) Debug.LogWarning("NetworkClient: cannot connect to " + m_Connection.address + ": " + m_Connection.connectError);
			Leave();
			ClientScene.OnConnectionLost(m_Connection);
			Invoke(NetMsgId.Disconnect);
			m_Connection.disposed = true;
			m_Connection.Close();
		}

		void Invoke(short msgType)
		{
			NetworkMessageDelegate handler;
			if (m_Handlers.TryGetValue(msgType, out handler))
				handler(new NetworkMessage { msgType = msgType, conn = m_Connection, reader = new NetworkReader(new byte[0]) });
		}

		internal void Dispatch(NetworkMessage msg)
		{
			NetworkMessageDelegate handler;
			if (m_Handlers.TryGetValue(msg.msgType, out handler)) handler(msg);
			else Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId);
		}
	}
}
