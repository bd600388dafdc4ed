// Stand-in for Unity's UNet MessageBase, NetworkMessage and NetworkMessageDelegate (UnityEngine.Networking): a message
// and what a handler gets. A message class that does not override Serialize/Deserialize gets what UNet's weaver would
// write for it: its public fields, base class first, in declaration order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			return reader.ReadMessage<TMsg>();
		}
	}

	public abstract class MessageBase
	{
		public virtual void Serialize(NetworkWriter writer)
		{
			foreach (FieldInfo f in Fields()) WriteField(writer, f.FieldType, f.GetValue(this));
		}

		public virtual void Deserialize(NetworkReader reader)
		{
			foreach (FieldInfo f in Fields()) f.SetValue(this, ReadField(reader, f.FieldType));
		}

		List<FieldInfo> Fields()
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = GetType(); t != typeof(MessageBase); t = t.BaseType)
			{
				FieldInfo[] own = t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
				Array.Sort(own, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
				fields.InsertRange(0, own);
			}
			return fields;
		}

		// Ints and shorts go packed and enums as four-byte ints, as in GeneratedNetworkCode.
		void WriteField(NetworkWriter writer, Type type, object value)
		{
			if (type.IsEnum) writer.Write(Convert.ToInt32(value));
			else if (type == typeof(int)) writer.WritePackedUInt32((uint)(int)value);
			else if (type == typeof(uint)) writer.WritePackedUInt32((uint)value);
			else if (type == typeof(short)) writer.WritePackedUInt32((uint)(short)value);
			else if (type == typeof(ushort)) writer.WritePackedUInt32((ushort)value);
			else if (type == typeof(byte)) writer.Write((byte)value);
			else if (type == typeof(bool)) writer.Write((bool)value);
			else if (type == typeof(float)) writer.Write((float)value);
			else if (type == typeof(string)) writer.Write((string)value);
			else if (type == typeof(Vector2)) writer.Write((Vector2)value);
			else if (type == typeof(NetworkInstanceId)) writer.Write((NetworkInstanceId)value);
			else throw new InvalidOperationException(GetType().Name + ": no network writer for a field of type " + type.Name + "; override Serialize and Deserialize");
		}

		object ReadField(NetworkReader reader, Type type)
		{
			if (type.IsEnum) return Enum.ToObject(type, reader.ReadInt32());
			if (type == typeof(int)) return (int)reader.ReadPackedUInt32();
			if (type == typeof(uint)) return reader.ReadPackedUInt32();
			if (type == typeof(short)) return (short)reader.ReadPackedUInt32();
			if (type == typeof(ushort)) return (ushort)reader.ReadPackedUInt32();
			if (type == typeof(byte)) return reader.ReadByte();
			if (type == typeof(bool)) return reader.ReadBoolean();
			if (type == typeof(float)) return reader.ReadSingle();
			if (type == typeof(string)) return reader.ReadString();
			if (type == typeof(Vector2)) return reader.ReadVector2();
			if (type == typeof(NetworkInstanceId)) return reader.ReadNetworkId();
			throw new InvalidOperationException(GetType().Name + ": no network reader for a field of type " + type.Name + "; override Serialize and Deserialize");
		}
	}
}
