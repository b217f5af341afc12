namespace blackcomb.common.versioning
{
	public static class BlackcombDataVersionsExtensions
	{
		/// <summary>
		/// The version of a BlackcombDataVersions data set (given as its int value); 1 for an unknown one.
		/// </summary>
		public static int GetVersionForData(this IDataVersionProvider provider, int dataVersion)
		{
			switch ((BlackcombDataVersions)dataVersion)
			{
				case BlackcombDataVersions.DailyReward:
					return provider.GetVersionForData(DataVersionKeys.DailyRewardsVersion);
				case BlackcombDataVersions.DOWReward:
					return provider.GetVersionForData(DataVersionKeys.DayOfWeekRewardsVersion);
				case BlackcombDataVersions.FriendBonusReward:
					return provider.GetVersionForData(DataVersionKeys.DailyRewardsFriendBonusVersion);
				default:
					return 1;
			}
		}
	}
}
