// Stand-in for Unity's UNet NetworkWriter (UnityEngine.Networking): writes values little-endian into a growing buffer,
// with UNet's packed uint32 and its ushort-length UTF-8 strings.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		byte[] m_Buffer = new byte[64];
		int m_Position;

		// A copy of the bytes written.
		public byte[] ToArray()
		{
			byte[] copy = new byte[m_Position];
			Buffer.BlockCopy(m_Buffer, 0, copy, 0, m_Position);
			return copy;
		}

		void Grow(int count)
		{
			if (m_Position + count > m_Buffer.Length) Array.Resize(ref m_Buffer, Math.Max(m_Buffer.Length * 2, m_Position + count));
		}

		public void Write(byte value)
		{
			Grow(1);
			m_Buffer[m_Position++] = value;
		}

		public void Write(short value) { Write((ushort)value); }

		public void Write(ushort value)
		{
			Write((byte)value);
			Write((byte)(value >> 8));
		}

		public void Write(int value) { Write((uint)value); }

		public void Write(uint value)
		{
			Write((byte)value);
			Write((byte)(value >> 8));
			Write((byte)(value >> 16));
			Write((byte)(value >> 24));
		}

		public void Write(float value) { Write(BitConverter.SingleToUInt32Bits(value)); }

		public void Write(bool value) { Write((byte)(value ? 1 : 0)); }

		// A ushort byte count, then the UTF-8 bytes; null is written as the empty string.
		public void Write(string value)
		{
			if (value == null)
			{
				Write((ushort)0);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			if (bytes.Length > ushort.MaxValue) throw new IndexOutOfRangeException("NetworkWriter: string too long: " + bytes.Length + " bytes");
			Write((ushort)bytes.Length);
			Grow(bytes.Length);
			Buffer.BlockCopy(bytes, 0, m_Buffer, m_Position, bytes.Length);
			m_Position += bytes.Length;
		}

		public void Write(Vector2 value)
		{
			Write(value.x);
			Write(value.y);
		}

		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }

		// 0-240 in one byte; 241-2287 in two (the first 241-248); 2288-67823 in three (249, then big-endian offset);
		// up to 2^24-1 in four (250, then 3 bytes little-endian); the rest in five (251, then 4 bytes little-endian).
		public void WritePackedUInt32(uint value)
		{
			if (value <= 240)
			{
				Write((byte)value);
			}
			else if (value <= 2287)
			{
				Write((byte)((value - 240) / 256 + 241));
				Write((byte)((value - 240) % 256));
			}
			else if (value <= 67823)
			{
				Write((byte)249);
				Write((byte)((value - 2288) / 256));
				Write((byte)((value - 2288) % 256));
			}
			else if (value <= 16777215)
			{
				Write((byte)250);
				Write((byte)value);
				Write((byte)(value >> 8));
				Write((byte)(value >> 16));
			}
			else
			{
				Write((byte)251);
				Write(value);
			}
		}
	}
}
