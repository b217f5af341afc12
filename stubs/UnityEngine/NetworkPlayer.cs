// Stand-in for Unity's legacy UnityEngine.NetworkPlayer.
namespace UnityEngine
{
	public struct NetworkPlayer
	{
		internal NetworkPlayer(string ipAddress)
		{
			this.ipAddress = ipAddress;
		}

		public string ipAddress { get; private set; }
	}
}
