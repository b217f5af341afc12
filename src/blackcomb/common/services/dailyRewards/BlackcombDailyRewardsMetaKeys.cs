/*
 * The one meta key string, "drMetaVer", for the daily rewards meta version.
 */
namespace blackcomb.common.services.dailyRewards
{
    public static class BlackcombDailyRewardsMetaKeys
    {
        public const string DrMetaVersion                        = "drMetaVer";
    }
}
