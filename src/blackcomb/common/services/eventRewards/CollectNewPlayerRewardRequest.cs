/*
 * Body of an authenticated POST to /blackcombNewPlayerReward, giving the chosen end reward as an
 * integer.
 */
namespace blackcomb.common.services.eventRewards {
    using common;
    using online.common;

    [RhRoute( "/blackcombNewPlayerReward", "POST" )]
    [RhAuthenticated]
    public class CollectNewPlayerRewardRequest {
        public CollectNewPlayerRewardRequest() { }
        public int selectedEndReward { get; set; }
    }
}
