/*
 * Gives the daily rewards screen a type through an interface that declares no members.
 */
using online.client.services.dailyrewards;
using online.client.services.itemtx;

namespace TalviNia.DailyRewards
{
    public interface IDailyRewardsScreen
    {
    }
}
