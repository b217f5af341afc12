// Stand-in for Photon LoadBalancing's ExitGames.Client.Photon.LoadBalancing.Player: an actor of a room.
namespace ExitGames.Client.Photon.LoadBalancing
{
	public class Player
	{
		public Player(string nickName, int actorId, bool isLocal)
		{
			NickName = nickName;
			ID = actorId;
			IsLocal = isLocal;
		}

		public int ID { get; internal set; }

		public string NickName { get; set; }

		public bool IsLocal { get; private set; }
	}
}
