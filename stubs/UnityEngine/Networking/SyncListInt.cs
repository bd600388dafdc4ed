// Stand-in for Unity's UNet SyncListInt (UnityEngine.Networking): a list of ints that the server keeps in step on its
// clients: the whole list goes with the spawn (WriteInstance / ReadReference), each change on a spawned server object
// goes as a SyncList message that the client hands to the registered delegate, which calls HandleMsg.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class SyncListInt
	{
		const byte k_OpAdd = 0;
		const byte k_OpClear = 1;

		readonly List<int> m_Items = new List<int>();
		NetworkBehaviour m_Behaviour;
		int m_CmdHash;

		public int Count { get { return m_Items.Count; } }

		public int this[int i] { get { return m_Items[i]; } }

		public void InitializeBehaviour(NetworkBehaviour beh, int cmdHash)
		{
			m_Behaviour = beh;
			m_CmdHash = cmdHash;
		}

		public void Add(int item)
		{
			m_Items.Add(item);
			SendMsg(k_OpAdd, m_Items.Count - 1, item);
		}

		public void Clear()
		{
			m_Items.Clear();
			SendMsg(k_OpClear, 0, 0);
		}

		// netId, packed hash, op, packed index, packed item; to the ready clients other than a host's own (it shares the list).
		void SendMsg(byte op, int index, int item)
		{
			if (m_Behaviour == null || !m_Behaviour.isServer) return;
			NetworkWriter writer = new NetworkWriter();
			writer.Write(NetMsgId.SyncList);
			writer.Write(m_Behaviour.netId);
			writer.WritePackedUInt32((uint)m_CmdHash);
			writer.Write(op);
			writer.WritePackedUInt32((uint)index);
			writer.WritePackedUInt32((uint)item);
			NetworkServer.SendToReady(writer.ToArray(), false);
		}

		public void HandleMsg(NetworkReader reader)
		{
			byte op = reader.ReadByte();
			int index = (int)reader.ReadPackedUInt32();
			int item = (int)reader.ReadPackedUInt32();
			if (op == k_OpAdd) m_Items.Add(item);
			else if (op == k_OpClear) m_Items.Clear();
			else Debug.LogError("SyncListInt: unknown operation " + op + " at " + index);
		}

		// A ushort count, then the items packed.
		public static void WriteInstance(NetworkWriter writer, SyncListInt items)
		{
			writer.Write((ushort)items.m_Items.Count);
			foreach (int item in items.m_Items) writer.WritePackedUInt32((uint)item);
		}

		public static void ReadReference(NetworkReader reader, SyncListInt syncList)
		{
			int count = reader.ReadUInt16();
			syncList.m_Items.Clear();
			for (int i = 0; i < count; i++) syncList.m_Items.Add((int)reader.ReadPackedUInt32());
		}
	}
}
