using online.client.services.dailyrewards;
using online.client.services.itemtx;

namespace TalviNia.DailyRewards
{
    public interface IDailyRewardsScreen
    {
        void InitDailyRewards(DailyRewardsClient dailyRewardsClient, ItemTxClient itemTxClient, int dailyRewardsVersion, int drFriendBonusVersion);

        void DisplayPrizeAmount();

        void Collect();

        void RepairStreakByItemTx();

        void RepairStreakByWatchAd();

        void WatchAdForBonus();
    }
}
