// Stand-in for Unity's UNet NetworkCRC (UnityEngine.Networking): the table of NetworkBehaviour scripts and their
// channels, which the server sends to each client on connect and the client checks against its own build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Networking
{
	public class NetworkCRC
	{
		static readonly Dictionary<string, int> s_Scripts = new Dictionary<string, int>();

		public static void RegisterBehaviour(string name, int channel)
		{
			lock (s_Scripts)
			{
				s_Scripts[name] = channel;
			}
		}

		// Runs the static constructors of all NetworkBehaviour classes, as UNet does: they register here, and their
		// Command / RPC / SyncList delegates, before any message arrives.
		internal static void Prepare()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly != typeof(NetworkCRC).Assembly && !assembly.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")) continue;
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
					if (t != null && !t.ContainsGenericParameters && t.IsSubclassOf(typeof(NetworkBehaviour))) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			}
		}

		// ushort count, then name and packed channel of each script.
		internal static void SendTable(NetworkConnection conn)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(NetMsgId.CRC);
			lock (s_Scripts)
			{
				writer.Write((ushort)s_Scripts.Count);
				foreach (KeyValuePair<string, int> script in s_Scripts)
				{
					writer.Write(script.Key);
					writer.WritePackedUInt32((uint)script.Value);
				}
			}
			conn.SendBytes(writer.ToArray());
		}

		internal static void Validate(NetworkReader reader)
		{
			Prepare();
			int count = reader.ReadUInt16();
			for (int i = 0; i < count; i++)
			{
				string name = reader.ReadString();
				int channel = (int)reader.ReadPackedUInt32();
				int own;
				bool known;
				lock (s_Scripts)
				{
					known = s_Scripts.TryGetValue(name, out own);
				}
				if (!known) Debug.LogError("HLAPI CRC check failed: the server has script " + name + " that this client has not; are the server and client the same build?");
				else if (own != channel) Debug.LogError("HLAPI CRC channel mismatch. Script: " + name + " Channel: " + own + " (server: " + channel + ")");
			}
		}
	}
}
