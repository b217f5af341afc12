/*
 * Supplies daily reward data versions for the single policy id given at construction. Each of the
 * three interface methods compares the requested policy id with the stored one. On a match, it
 * asks the IDataVersionProvider for the version of the matching BlackcombDataVersions entry; for
 * any other policy it returns 1.
 */
using blackcomb.common.versioning;
using online.common.services.dailyrewards;

namespace blackcomb.common.services.dailyRewards
{
    public class BlackcombDRVersionProvider : IDRVersionProvider
    {
        private IDataVersionProvider _dataProvider;
        private long _policyId;

        public BlackcombDRVersionProvider (IDataVersionProvider dataVersionProvider, long policyId)
        {
            _dataProvider = dataVersionProvider;
            _policyId = policyId;
        }

        /// <summary>
        /// Implemented explicitly, so these methods are reachable only through an
        /// IDRVersionProvider reference. For example, when built with policy 5,
        /// GetDailyRewardVersion(5) returns the DailyReward data version and
        /// GetDailyRewardVersion(6) returns 1.
        /// </summary>
        int IDRVersionProvider.GetDailyRewardVersion (long policyId)
        {
            if (policyId != this._policyId)
            {
                return 1;
            }

            return _dataProvider.GetVersionForData ((int)BlackcombDataVersions.DailyReward);
        }

        int IDRVersionProvider.GetDayOfWeekRewardVersion (long policyId)
        {
            if (policyId != this._policyId)
            {
                return 1;
            }

            return _dataProvider.GetVersionForData ((int)BlackcombDataVersions.DOWReward);
        }

        int IDRVersionProvider.GetFriendBonusRewardVersion (long policyId)
        {
            if (policyId != this._policyId)
            {
                return 1;
            }

            return _dataProvider.GetVersionForData ((int)BlackcombDataVersions.FriendBonusReward);
        }
    }
}
