/*
 * String keys for challenge event and reward fields. A constant's name and its stored string can
 * differ, so match keys by their values.
 */
namespace blackcomb.common.services.challenges
{
	/// <summary>
	/// Event and reward and general keys for Blackcomb
	/// </summary>
	public static class ChallengeTypeKey
	{
		public const string CHALLENGE_TYPE = "type";
		/// <summary>
		/// Same string as ChallengeRewardKey.ITEM_DEF_ID, so either constant produces the same key.
		/// </summary>
		public const string ITEM_DEF_ID = "itemDefId";
		public const string ITEM_TYPE = "itemType";
		public const string QUEST_ID = "questId";
        public const string QUEST_TYPE = "questType";
		/// <summary>
		/// CLEAR maps to the string "stars", so a search for this wire key must use that value.
		/// </summary>
		public const string CLEAR = "stars";
		public const string STAR_LEVEL = "starLevel";
		public const string OUTCOME = "outcome";
		public const string WORLD_ID = "worldId";
		public const string EFFECT_ID = "effectId";
		public const string CHARACTER_ID = "characterId";
		public const string USE_ONLY_CHARACTER_ID = "useOnlyCharacterId";
		public const string CLASS_TYPE = "classType";
		public const string USE_ONLY_CLASS_TYPE = "useOnlyClassType";
		public const string TALISMAN_ID = "talismanId";
		public const string TALISMAN_SET_ID = "talismanSetId";
		public const string ALL_MUST_SURVIVE = "allMustSurvive";
		public const string SACRIFICE_TIER = "sacrificeTier";
	}
}
