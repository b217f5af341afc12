/*
 * Returns the daily rewards start response together with a player DTO in one reply; both start
 * null.
 */
using online.common.services.dailyrewards;
using blackcomb.common.services.players;

namespace blackcomb.common.services.dailyRewards
{
    public class BlackcombDailyRewardsResponse
    {
        public StartDailyRewardsResponse dailyRewardsResponse { get; set; }
        public BlackcombPlayerDTO player { get; set; }
    }
}
