// Stand-in for Unity's legacy UnityEngine.Network: this machine as the player (loopback address).
namespace UnityEngine
{
	public class Network
	{
		public static NetworkPlayer player
		{
			get { return new NetworkPlayer("127.0.0.1"); }
		}
	}
}
