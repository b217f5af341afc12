/*
 * Answer to a sacrifice: separate result strings for sacrifice and vortex, their loot evaluations,
 * the updated sacrifice state, two item transaction outputs (loot and inventory management) and
 * challenge state.
 */
using blackcomb.common.services.challenges;
using blackcomb.common.services.loot;
using online.common.services.itemtx;

namespace blackcomb.common.services.inventory
{
	public class BlackcombSacrificeResponse
	{
		public string sacrificeResult { get; set; }

		public string vortexResult { get; set; }

		public LootTableEvaluatorOutput sacrificeLoot { get; set; }

		public LootTableEvaluatorOutput vortexLoot { get; set; }

		public BlackcombSacrificeDTO sacrificeData { get; set; }

		public ItemTxResponse.TxOutputDTO loot { get; set; }

		public ItemTxResponse.TxOutputDTO invMngOutput { get; set; }

		public FetchChallengeResponse challengeResponse { get; set; }
	}
}
