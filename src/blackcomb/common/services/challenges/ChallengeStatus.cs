namespace blackcomb.common.services.challenges
{
	/// <summary>
	/// Status values of daily, mission and achievement challenge DTOs.
	/// </summary>
	public static class ChallengeStatus
	{
		public const int OPEN = 0;
		public const int COMPLETED = 1;
		public const int REWARDED = 2;
	}
}
