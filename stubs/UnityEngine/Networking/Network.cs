// Stand-in for Unity's legacy networking (UnityEngine.Network, NetworkPlayer): never started by the game, so it has no
// connections; PlayerController's OnGUI still names it.
namespace UnityEngine
{
	public struct NetworkPlayer
	{
	}

	public static class Network
	{
		static readonly NetworkPlayer[] s_None = new NetworkPlayer[0];

		public static NetworkPlayer[] connections { get { return s_None; } }

		// -1: the legacy network knows no player (it has no connections).
		public static int GetAveragePing(NetworkPlayer player) { return -1; }
	}
}
