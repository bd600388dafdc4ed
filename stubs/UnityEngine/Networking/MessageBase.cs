// Stand-in for Unity's UNet MessageBase, NetworkMessage and NetworkMessageDelegate (UnityEngine.Networking): a message
// and what a handler gets. Each message class writes and reads its own fields.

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
		public abstract void Serialize(NetworkWriter writer);

		public abstract void Deserialize(NetworkReader reader);
	}
}
