// Stand-in for the Google Play Games plugin's GooglePlayGames.BasicApi.Nearby.InitializationStatus.
namespace GooglePlayGames.BasicApi.Nearby
{
	public enum InitializationStatus
	{
	}
}
