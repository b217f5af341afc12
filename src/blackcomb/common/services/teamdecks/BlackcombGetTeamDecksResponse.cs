/*
 * Team decks and the default tab index, each keyed by gameplay mode string.
 */
using System.Collections.Generic;

namespace blackcomb.common.services.teamdecks
{
	public class BlackcombGetTeamDecksResponse
	{
		public Dictionary<string, int> defaultTabsByGameplayMode { get; set; }

		public Dictionary<string, BlackcombTeamDeckDto[]> teamDecksByGameplayMode { get; set; }
	}
}
