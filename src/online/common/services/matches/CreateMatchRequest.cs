/*
 * Request and response pair for creating a match through POST /matches, which carries
 * RhAuthenticated; the response hands back a matchId string.
 */
namespace online.common.services.matches
{
	[RhAuthenticated]
	[RhRoute("/matches", "POST")]
	public class CreateMatchRequest
	{
		public CreateMatchRequest ()
		{
		}

		public string map{ get; set; }
		public string matchType{ get; set; }
		public int maxPlayers{ get; set; }
	}

	public class CreateMatchResponse
	{
		public CreateMatchResponse ()
		{
		}

		public string matchId{ get; set; }
	}
}
