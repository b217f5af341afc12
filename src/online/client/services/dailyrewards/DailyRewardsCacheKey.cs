namespace online.client.services.dailyrewards 
{
  /// <summary>
  /// Keys for caching daily rewards.  Only public when there is a need for
  /// test code.  Daily Rewards client api is private by default.
  /// </summary>
	public static class DailyRewardsCacheKey {
        /// <summary>
        /// Cache key strings; changing one makes data cached under the old string unreachable.
        /// </summary>
        public const string DR_SEQUENCE = "DrSequence";
        public const string DR_DAYOFWEEK = "DrDayOfWeek";
		public const string DR_FRIENDSBONUS = "DrFriendBonus";
        public const string REWARDTABLEENTRY = "RewardTableEntry";
        public const string DR_POLICY = "DrPolicy";
    }
}
