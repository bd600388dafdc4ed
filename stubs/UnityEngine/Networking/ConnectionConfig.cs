// Stand-in for Unity's UNet ConnectionConfig (UnityEngine.Networking): the transport settings the game sets. The TCP
// transport keeps them; it needs neither (TCP acknowledges every byte and drops nothing).
namespace UnityEngine.Networking
{
	public class ConnectionConfig
	{
		public bool IsAcksLong;
		public byte NetworkDropThreshold = 5;
	}
}
