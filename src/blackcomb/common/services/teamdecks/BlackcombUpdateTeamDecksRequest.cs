using online.common;

namespace blackcomb.common.services.teamdecks
{
	[RhAuthenticated]
	[RhRoute("/blackcombUpdateTeamDecks", "POST")]
	public class BlackcombUpdateTeamDecksRequest
	{
		/// <summary>
		/// One of BlackcombGameplayMode, or a mode built from it (e.g. per event world).
		/// </summary>
		public string gameplayMode { get; set; }

		public int defaultDeckId { get; set; }

		public BlackcombTeamDeckDto[] updatedTeamDecks { get; set; }
	}
}
