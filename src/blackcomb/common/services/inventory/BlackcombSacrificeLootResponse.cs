/*
 * The sacrifice and vortex loot evaluations, without the item transaction outputs a full sacrifice
 * answer carries.
 */
using blackcomb.common.services.loot;

namespace blackcomb.common.services.inventory
{
	public class BlackcombSacrificeLootResponse
	{
		public LootTableEvaluatorOutput sacrificeLoot { get; set; }

		public LootTableEvaluatorOutput vortexLoot { get; set; }
	}
}
