// Stand-ins for Photon LoadBalancing's ExitGames.Client.Photon.LoadBalancing.RoomInfo (a room as the lobby lists it)
// and Room (the room the client is in, with its players by actor number).
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public class RoomInfo
	{
		public string Name { get; internal set; }

		public int PlayerCount { get; internal set; }

		public byte MaxPlayers { get; internal set; }

		public bool IsVisible { get; internal set; }
	}

	public class Room : RoomInfo
	{
		public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
	}
}
