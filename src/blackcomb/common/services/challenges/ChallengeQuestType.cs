namespace blackcomb.common.services.challenges
{
	/// <summary>
	/// Gameplay modes supported on Blackcomb
	/// </summary>
	public static class ChallengeQuestType
	{
		public const string CAMPAIGN = "campaign";
		public const string SECRET = "secret";
		public const string DUNGEON = "dungeon";
        /// <summary>
        /// Value is lowercase "bnw"; BlackcombGameplayMode uses "BNW", so ordinal comparisons
        /// between them fail.
        /// </summary>
        public const string DUNGEON_BNW = "bnw";
	}
}
