using blackcomb.common.services.teamdecks;

namespace blackcomb.common.services.players
{
	public static class PlayerDTO
	{
		/// <summary>
		/// Key of the local player's own (defense) team decks: the key TeamDecksManager keeps them under
		/// and APVPMatchManager sends them from.
		/// </summary>
		public static string GetLocalPlayerId()
		{
			return TeamDeckBehaviorTypes.Defense;
		}
	}
}
