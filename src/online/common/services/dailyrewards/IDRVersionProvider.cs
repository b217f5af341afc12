namespace online.common.services.dailyrewards
{
    // Used to retrieve DR specific versions that a given policy needs.
    public interface IDRVersionProvider
    {
        /// <summary>
        /// Each reward kind has its own version, looked up per policy id.
        /// </summary>
        int GetDailyRewardVersion(long policyId);
        int GetDayOfWeekRewardVersion(long policyId);
        int GetFriendBonusRewardVersion(long policyId);
    }
}
