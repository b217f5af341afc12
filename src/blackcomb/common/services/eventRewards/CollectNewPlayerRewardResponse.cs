/*
 * Reply to collecting a new-player reward: a result string whose values are listed in the nested
 * Result class, the item transaction output for the reward, and the player DTO.
 */
namespace blackcomb.common.services.eventRewards {
    using blackcomb.common.services.players;
    using common;
    using global::common.x.tinyjson;
    using online.common.services.itemtx;
    using online.common;



    public class CollectNewPlayerRewardResponse {
        /// <summary>
        /// Two values separate a failed item transaction from one that failed with an exception.
        /// The others cover success, a reward already collected and completed new-player rewards.
        /// </summary>
        public class Result {
            public const string Success      = "Success";
            public const string AlreadyCollected = "Already collected";
            public const string NewPlayerRewardsCompleted = "New Player rewards completed";
            public const string ItemTxFailed = "Inventory transaction failed";
            public const string ItemTxFailedException = "Inventory transaction failed due to exception";
        }

        public CollectNewPlayerRewardResponse() { }

        public string result { get; set; }

        public ItemTxResponse.TxOutputDTO reward { get; set; }

        public BlackcombPlayerDTO player { get; set; }
    }
}
