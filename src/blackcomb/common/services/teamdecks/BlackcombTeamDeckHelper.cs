/*
 * Gives a new team deck with every place 0, that is, empty.
 */
namespace blackcomb.common.services.teamdecks
{
	public static class BlackcombTeamDeckHelper
	{
		public static BlackcombTeamDeckDto GetEmptyTeamDeck()
		{
			return new BlackcombTeamDeckDto();
		}
	}
}
