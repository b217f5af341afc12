/*
 * Defines an empty authenticated POST to /blackcombEventRewards and its reply, which carries a
 * result string, the reward entries and the new player's selected reward.
 */
namespace blackcomb.common.services.eventRewards {
    using common;
    using online.common;

    [RhRoute( "/blackcombEventRewards", "POST" )]
    [RhAuthenticated]
    public class BlackcombEventRewardsDataRequest 
    {
        public BlackcombEventRewardsDataRequest() { }
    }

    public class BlackcombEventRewardsDataResponse 
    {
        /// <summary>
        /// Values for result. Success is the only one that does not begin with the text Failure:,
        /// so that prefix separates every failure from success.
        /// </summary>
        public class Result {
            public const string Success                      = "Success";
            public const string Failure                      = "Failure: Server";
            public const string Failure_Decompression        = "Failure: Failed to decompress data";
            public const string Failure_Query_EventReward    = "Failure: Failed to query event reward data";
            public const string Failure_Query_Player         = "Failure: Failed to query player data";
        }

        public BlackcombEventRewardsDataResponse() { }

        public string result { get; set; }

        public BlackcombEventRewardDto[] rewardData { get; set; }

        public SelectedReward selectedNewPlayerReward { get; set; }
    }
}
