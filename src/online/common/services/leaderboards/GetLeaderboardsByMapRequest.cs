/*
 * Asks by GET for the leaderboards of the map in the route, filtered by match type, user ids,
 * report meta keys and a view name and value, and paged by startRank and limit.
 */
namespace online.common.services.leaderboards
{
	[RhRoute("/maps/{mapName}/leaderboards", "GET")]
	[RhAuthenticated]
	public class GetLeaderboardsByMapRequest : IUriQueryStringParams
	{
		public string matchType { get; set; }
		public string[] userIds { get; set; }
		public string[] reportMetaKeys { get; set; }
		public string viewName { get; set; }
		public string viewValue { get; set; }
		public int startRank { get; set; }
		public int limit { get; set; }
	}
}
