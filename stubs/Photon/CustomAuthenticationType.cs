// Stand-in for Photon Chat's ExitGames.Client.Photon.Chat.CustomAuthenticationType.
namespace ExitGames.Client.Photon.Chat
{
	public enum CustomAuthenticationType : byte
	{
		Custom = 0,
		None = byte.MaxValue,
	}
}
