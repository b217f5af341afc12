using blackcomb.common.services.dailyChallenges;

/// <summary>
/// The statuses of a daily challenge as its view model reads them.
/// </summary>
public static class Role
{
	public const int Challenge_Completed = DailyChallengeStatus.COMPLETED;
	public const int Challenge_Rewarded = DailyChallengeStatus.REWARDED;
}
