/*
 * User meta key strings for xp, level, party, character summary, ability unlocks and last played.
 */
namespace blackcomb.common.services.players
{
	public static class UserMetaKeys
	{
		//XP and level progress
		public const string PLAYER_XP = "xp";
		public const string PLAYER_LEVEL = "level";
		/// <summary>
		/// Same string, "party", as MatchMetaKeys.PARTY.
		/// </summary>
		public const string PLAYER_PARTY = "party";
		public const string PLAYER_REP_CHAR_SUMMARY = "repCharacterSummary";


        public const string PAST_ABILITIES_UNLOCKED = "pastAbilitiesUnlocked"; // CSMeta
        public const string FUTURE_ABILITIES_UNLOCKED = "futureAbilitiesUnlocked"; // CSMeta
		public const string PLAYER_LASTPLAYED = "lastPlayed";
	}
}
