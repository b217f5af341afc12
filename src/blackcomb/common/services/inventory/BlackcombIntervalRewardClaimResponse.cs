/*
 * Answer to an interval reward claim: result code, the updated player, the item output, the loot
 * evaluation and a collected count.
 */
using blackcomb.common.services.loot;
using blackcomb.common.services.players;
using online.common.services.itemtx;

namespace blackcomb.common.services.inventory
{
	public class BlackcombIntervalRewardClaimResponse
	{
		public string result { get; set; }

		public BlackcombPlayerDTO updatedPlayer { get; set; }

		public ItemTxResponse.TxOutputDTO rewards { get; set; }

		public LootTableEvaluatorOutput loot { get; set; }

		public int rewardsCollected { get; set; }
	}
}
