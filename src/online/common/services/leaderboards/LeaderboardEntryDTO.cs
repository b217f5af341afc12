/*
 * One ranked leaderboard row: user id, display name, rank, a double score, and a string dictionary
 * of report metadata.
 */
using System.Collections.Generic;

namespace online.common.services.leaderboards
{
	public class LeaderboardEntryDTO
	{
		public string userId { get; set; }
		public string displayName { get; set; }
		public int rank { get; set; }
		public double score { get; set; }
		public Dictionary<string, string> reportMeta { get; set; }
	}
}
