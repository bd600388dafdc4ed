// Stand-in for Unity's UNet NetworkConnection (UnityEngine.Networking): one end of a link, either a TCP socket carrying
// frames (int32 length, then msgType and body) read on a background thread, or one end of the in-process pair between
// a host's server and its own client. What arrives goes to NetworkPump.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		const int k_MaxFrame = 16 * 1024 * 1024;

		public int connectionId = -1;
		public bool isReady;
		public string address;

		public bool isConnected { get; internal set; }

		internal NetworkClient client;            // the client this end belongs to; null for the server's end
		internal NetworkConnection localPeer;     // the other end of an in-process link
		internal int serverGeneration;            // which NetworkServer.Listen accepted it
		internal bool disposed;                   // its server or client is shut down: its events are dropped
		internal bool disconnectHandled;
		internal string connectError;
		internal readonly List<NetworkIdentity> playerObjects = new List<NetworkIdentity>();

		readonly object m_Lock = new object();
		TcpClient m_Tcp;
		NetworkStream m_Stream;
		bool m_Closed;

		internal bool isLocal { get { return localPeer != null; } }

		public bool Send(short msgType, MessageBase msg)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(msgType);
			msg.Serialize(writer);
			return SendBytes(writer.ToArray());
		}

		// Closes the link; both ends get their disconnect callback on a following frame.
		public void Disconnect()
		{
			isConnected = false;
			Close();
		}

		// msgType and body.
		internal bool SendBytes(byte[] message)
		{
			if (localPeer != null)
			{
				if (m_Closed) return false;
				NetworkPump.Enqueue(localPeer, NetworkPump.Kind.Data, message);
				return true;
			}
			byte[] frame = new byte[message.Length + 4];
			BinaryPrimitives.WriteInt32LittleEndian(frame, message.Length);
			Buffer.BlockCopy(message, 0, frame, 4, message.Length);
			lock (m_Lock)
			{
				if (m_Stream == null || m_Closed) return false;
				try
				{
					m_Stream.Write(frame, 0, frame.Length);
					return true;
				}
				catch (IOException)
				{
					return false;
				}
				catch (ObjectDisposedException)
				{
					return false;
				}
			}
		}

		// On the accepting or connecting thread, after its Connect event was queued: starts reading.
		internal void Attach(TcpClient tcp)
		{
			lock (m_Lock)
			{
				if (m_Closed)
				{
					tcp.Close();
					return;
				}
				m_Tcp = tcp;
				m_Stream = tcp.GetStream();
			}
			new Thread(ReadLoop) { IsBackground = true, Name = "UNet read " + address }.Start();
		}

		void ReadLoop()
		{
			byte[] header = new byte[4];
			while (ReadExact(header))
			{
				int length = BinaryPrimitives.ReadInt32LittleEndian(header);
				if (length < 2 || length > k_MaxFrame) break;
				byte[] data = new byte[length];
				if (!ReadExact(data)) break;
				NetworkPump.Enqueue(this, NetworkPump.Kind.Data, data);
			}
			Close();
			NetworkPump.Enqueue(this, NetworkPump.Kind.Disconnect);
		}

		bool ReadExact(byte[] buffer)
		{
			try
			{
				for (int read = 0; read < buffer.Length;)
				{
					int n = m_Stream.Read(buffer, read, buffer.Length - read);
					if (n <= 0) return false;
					read += n;
				}
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (ObjectDisposedException)
			{
				return false;
			}
		}

		internal void Close()
		{
			lock (m_Lock)
			{
				if (m_Closed) return;
				m_Closed = true;
				if (m_Tcp != null) m_Tcp.Close();
			}
			if (localPeer != null)
			{
				NetworkPump.Enqueue(this, NetworkPump.Kind.Disconnect);
				NetworkPump.Enqueue(localPeer, NetworkPump.Kind.Disconnect);
			}
		}
	}
}
