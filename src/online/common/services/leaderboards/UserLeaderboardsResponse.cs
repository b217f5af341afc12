/*
 * The leaderboards of one user, together with that user's id.
 */
namespace online.common.services.leaderboards
{
	public class UserLeaderboardsResponse
	{
		public string userId { get; set; }
		public LeaderboardDTO[] leaderboards { get; set; }
	}
}
