/*
 * One leaderboard: its definition id, map, match type, total count, and the entries returned.
 */
namespace online.common.services.leaderboards
{
	public class LeaderboardDTO
	{
		public string leaderboardDefId { get; set; }
		public string mapName { get; set; }
		public string matchType { get; set; }
		public int total { get; set; }
		public LeaderboardEntryDTO[] entries { get; set; }
	}
}
