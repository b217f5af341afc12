/*
 * Wraps the leaderboards returned for a map.
 */
namespace online.common.services.leaderboards
{
	public class LeaderboardsByMapResponse
	{
		public LeaderboardDTO[] leaderboards { get; set; }
	}
}
