// Stand-in for the Google Play Games plugin's GooglePlayGames.BasicApi.ResponseStatus.
namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus
	{
		Success = 1,
	}
}
