// Stand-in for Unity's UNet NetworkReader (UnityEngine.Networking): reads back what NetworkWriter wrote; reading past
// the end throws IndexOutOfRangeException.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	/// <summary>
	/// Reads little-endian values and packed uints by moving one position forward through the given
	/// array; a string here may be up to 65535 bytes long, whereas UNet's ReadString throws for a
	/// length of 32 KB or more.
	/// </summary>
	public class NetworkReader
	{
		readonly byte[] m_Buffer;
		int m_Position;

		public NetworkReader(byte[] buffer) { m_Buffer = buffer; }

		// The size of the buffer, and the read position in it.
		public int Length { get { return m_Buffer.Length; } }
		public int Position { get { return m_Position; } }

		public byte ReadByte()
		{
			if (m_Position >= m_Buffer.Length) throw new IndexOutOfRangeException("NetworkReader: read past the end at " + m_Position + " of " + m_Buffer.Length);
			return m_Buffer[m_Position++];
		}

		public short ReadInt16() { return (short)ReadUInt16(); }

		public ushort ReadUInt16() { return (ushort)(ReadByte() | ReadByte() << 8); }

		public int ReadInt32() { return (int)ReadUInt32(); }

		public uint ReadUInt32() { return (uint)(ReadByte() | ReadByte() << 8 | ReadByte() << 16 | ReadByte() << 24); }

		public float ReadSingle() { return BitConverter.UInt32BitsToSingle(ReadUInt32()); }

		public bool ReadBoolean() { return ReadByte() != 0; }

		public string ReadString()
		{
			int count = ReadUInt16();
			if (count == 0) return "";
			if (m_Position + count > m_Buffer.Length) throw new IndexOutOfRangeException("NetworkReader: string of " + count + " bytes past the end");
			string value = Encoding.UTF8.GetString(m_Buffer, m_Position, count);
			m_Position += count;
			return value;
		}

		public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }

		public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }

		// The inverse of NetworkWriter.WritePackedUInt32.
		public uint ReadPackedUInt32()
		{
			byte a0 = ReadByte();
			if (a0 < 241) return a0;
			byte a1 = ReadByte();
			if (a0 <= 248) return 240 + 256 * (uint)(a0 - 241) + a1;
			byte a2 = ReadByte();
			if (a0 == 249) return 2288 + 256 * (uint)a1 + a2;
			byte a3 = ReadByte();
			if (a0 == 250) return a1 | (uint)a2 << 8 | (uint)a3 << 16;
			byte a4 = ReadByte();
			if (a0 == 251) return a1 | (uint)a2 << 8 | (uint)a3 << 16 | (uint)a4 << 24;
			throw new IndexOutOfRangeException("NetworkReader: bad packed uint32 marker " + a0);
		}

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}
	}
}
