/*
 * Result code and the player as updated by the first interaction.
 */
using blackcomb.common.services.players;

namespace blackcomb.common.services.inventory
{
	public class IntervalRewardFirstInteractResponse
	{
		public string result { get; set; }

		public BlackcombPlayerDTO updatedPlayer { get; set; }
	}
}
