// Stand-in for Photon's ExitGames.Client.Photon.ConnectionProtocol.
namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol : byte
	{
		Udp = 0,
		Tcp = 1,
	}
}
