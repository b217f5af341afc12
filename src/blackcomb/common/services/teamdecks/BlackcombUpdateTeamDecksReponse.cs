/*
 * Answer to a team deck update: a result code from Result, and the mode, default deck and decks it
 * concerns.
 */
namespace blackcomb.common.services.teamdecks
{
	public class BlackcombUpdateTeamDecksReponse
	{
		public static class Result
		{
			public const string SUCCESS = "SUCCESS";
			public const string FAILURE_INVALID_TEAM_DECK = "FAILURE_INVALID_TEAM_DECK";
		}

		public string result { get; set; }

		public string gameplayMode { get; set; }

		public int defaultDeckId { get; set; }

		public BlackcombTeamDeckDto[] updatedTeamDecks { get; set; }
	}
}
