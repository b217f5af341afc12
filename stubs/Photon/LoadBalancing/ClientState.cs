// Stand-in for Photon LoadBalancing's ExitGames.Client.Photon.LoadBalancing.ClientState.
namespace ExitGames.Client.Photon.LoadBalancing
{
	/// <summary>
	/// Photon's enum also holds name-server, authentication and game-server states, which this one
	/// lacks.
	/// </summary>
	public enum ClientState
	{
		Uninitialized,
		ConnectingToMasterserver,
		ConnectedToMaster,
		JoinedLobby,
		Joining,
		Joined,
		Leaving,
		Disconnecting,
		Disconnected,
	}
}
