// Stand-ins for Photon LoadBalancing's ExitGames.Client.Photon.LoadBalancing.RoomOptions (how a room is made: listed
// in the lobby or not, its player limit, 0 for none) and RaiseEventOptions (the actors an event goes to, null for all).
namespace ExitGames.Client.Photon.LoadBalancing
{
	public class RoomOptions
	{
		public bool IsVisible = true;

		public byte MaxPlayers;
	}

	public class RaiseEventOptions
	{
		public int[] TargetActors;
	}
}
