/*
 * Answer to a gacha open: gachaResult holds an EBlackcombGachaResult value, with
 * FAILURE_LOOT_MISMATCH kept apart from plain FAILURE. The loot evaluation, item transaction and
 * challenge state come in the same answer.
 */
using blackcomb.common.services.challenges;
using blackcomb.common.services.loot;
using online.common.services.itemtx;

namespace blackcomb.common.services.inventory
{
	public class BlackcombGachaResponse
	{
		public static class EBlackcombGachaResult
		{
			public const string SUCCESS = "SUCCESS";
			public const string FAILURE = "FAILURE";
			public const string FAILURE_LOOT_MISMATCH = "FAILURE_LOOT_MISMATCH";
		}

		public string gachaResult { get; set; }

		public LootTableEvaluationResult lootResult { get; set; }

		public ItemTxResponse txResponse { get; set; }

		public FetchChallengeResponse challengeResponse { get; set; }
	}
}
