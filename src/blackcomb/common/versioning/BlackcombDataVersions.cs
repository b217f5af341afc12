namespace blackcomb.common.versioning
{
	/// <summary>
	/// Versioned data sets asked for by number; BlackcombDataVersionsExtensions maps them to DataVersionKeys.
	/// </summary>
	public enum BlackcombDataVersions
	{
		DailyReward,
		DOWReward,
		FriendBonusReward,
	}
}
