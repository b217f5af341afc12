using online.common;
using online.common.services.dailyrewards;
using blackcomb.common.services.tutorial;

namespace blackcomb.common.services.dailyRewards
{
    /// <summary>
    /// Because the client makes multiple request/reponse pairs for
    /// a single action, we chain them together when that one action
    /// occurs.
    /// </summary>
    [RhAuthenticated]
    [RhRoute("/blackcombDailyRewards", "POST")]
    public class BlackcombDailyRewardsRequest
    {
        public StartDailyRewardsRequest dailyRewardsRequest { get; set; }
        public BlackcombTutorialDTO tutorialDTO { get; set; }
    }
}
