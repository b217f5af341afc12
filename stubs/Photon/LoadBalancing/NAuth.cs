// Stand-in for Photon LoadBalancing's ExitGames.Client.Photon.LoadBalancing.NAuth.
namespace ExitGames.Client.Photon.LoadBalancing
{
	public static class NAuth
	{
		public const string UseGPBinary = "UseGPBinary";
	}
}
