/*
 * Sends by POST a list of maps and report meta keys, to get the leaderboards of the user in the
 * route.
 */
namespace online.common.services.leaderboards
{
	[RhRoute("/users/{userId}/leaderboards", "POST")]
	[RhAuthenticated]
	public class GetUserLeaderboardsByMapsRequest
	{
		public string[] maps { get; set; }
		public string[] reportMetaKeys { get; set; }
	}
}
