// Stand-in for Unity's UNet StringMessage and IntegerMessage (UnityEngine.Networking.NetworkSystem): one-value messages.
namespace UnityEngine.Networking.NetworkSystem
{
	public class StringMessage : MessageBase
	{
		public string value;

		public StringMessage() { }

		public override void Serialize(NetworkWriter writer) { writer.Write(value); }

		public override void Deserialize(NetworkReader reader) { value = reader.ReadString(); }
	}

	public class IntegerMessage : MessageBase
	{
		public int value;

		public IntegerMessage() { }

		public IntegerMessage(int v) { value = v; }

		public override void Serialize(NetworkWriter writer) { writer.WritePackedUInt32((uint)value); }

		public override void Deserialize(NetworkReader reader) { value = (int)reader.ReadPackedUInt32(); }
	}
}
