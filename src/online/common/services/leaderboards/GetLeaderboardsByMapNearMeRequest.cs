/*
 * Request body for the POST route /maps/{mapName}/leaderboardsNearMe, marked RhAuthenticated; the
 * route's {mapName} placeholder matches the mapName property.
 */
namespace online.common.services.leaderboards
{
	[RhRoute("/maps/{mapName}/leaderboardsNearMe", "POST")]
	[RhAuthenticated]
	public class GetLeaderboardsByMapNearMeRequest
	{
		public GetLeaderboardsByMapNearMeRequest()
		{
		}

		public string leaderboardDefId{ get; set; }
		public string mapName{ get; set; }
		public string viewName{ get; set; }
		public int limit{ get; set; }
		public string[] reportMetaKeys{ get; set; }
	}
}
