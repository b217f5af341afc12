/*
 * Declares the reply to a challenge reward collection: a result string, Result codes for success,
 * server timeout, failed challenge update and uncollected rewards, and the item transaction
 * output.
 */
using System;
using online.common.services.itemtx;

namespace blackcomb.common.services.challenges
{
    public class CollectChallengeRewardsResponse
	{
        public CollectChallengeRewardsResponse()
        {
        }

        public class Result
        {
			public const String SUCCESS = "Success";
			public const String FAILURE_SERVER_TIMEOUT = "serverTimedOut";
			public const String FAILURE_CHALLENGES_NOT_UPDATED = "updateFailed";
			public const String FAILURE_REWARDS_NOT_COLLECTED = "rewardsNotCollected";
        }

        public string result { get; set; }

        public ItemTxResponse.TxOutputDTO TxOutput { get; set; }
    }
}
