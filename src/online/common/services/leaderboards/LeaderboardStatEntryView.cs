/*
 * A name and value pair, both strings.
 */
namespace online.common.services.leaderboards
{
	public class LeaderboardStatEntryView
	{
		public string name { get; set; }
		public string value { get; set; }
	}
}
