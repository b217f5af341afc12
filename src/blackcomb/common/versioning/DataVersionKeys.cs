/*
 * Short string keys, one per versioned data set: loot tables, sell and powerup loot, player
 * stamina and xp, tiers and daily rewards. Each value must stay unique, because two constants
 * sharing a string would read the same version.
 */
namespace blackcomb.common.versioning
{
	public static class DataVersionKeys
	{
		public const string QuestLootVersion = "qstLVer";
		public const string QuestLootOverrideVersion = "qstOvrdLVer";
		public const string StoryLootVersion = "stryLVer";
		public const string ApvpLootVersion = "apvpLVer";
		public const string SoulLootVersion = "soulLVer";
		public const string SacrificeLootVersion = "scrfLVer";
		public const string SacrificeVortexLootVersion = "scrfVtxLVer";
		public const string KillLootVersion = "killLVer";
	    public const string TrooperRentalLootVersion = "trprRntLver";
		public const string S15RewardVersion = "S15RVer";
	    public const string NewPlayerRewardVersion = "newPlRwrd";
	    public const string StarterPack = "starterVer";
	    public const string LStarterPack = "lStarterVer";

        //auto-sell
	    public const string CharacterSellLootVersion = "charSellLVer";
        public const string TalismanSellLootVersion = "talSellLVer";
        public const string ShardSellLootVersion = "shardSellLVer";
        public const string RuneSellLootVersion = "runeSellLVer";

        //item powerups
	    public const string CharacterPowerupLootVersion = "charPwrUpLVer";
	    public const string TalismanPowerupLootVersion = "talPwrUpLVer";

	    //player
	    public const string PlayerStaminaVersion = "plStmnVer";
	    /// <summary>
	    /// The value is "plRnkVer" even though the constant is named PlayerXpVersion, so search by
	    /// the value.
	    /// </summary>
	    public const string PlayerXpVersion = "plRnkVer";

	    /// <summary>
	    /// Tier table versions for sacrifice and vortex, kept separate from their loot versions
	    /// above.
	    /// </summary>
	    public const string SacrificeTiersVersion = "scrfTrsVer";
		public const string VortexTiersVersion = "vrtxTrsVer";

		/// <summary>
		/// Separate from BlackcombDailyRewardsMetaKeys.DrMetaVersion ("drMetaVer"), which is its
		/// own key.
		/// </summary>
		public const string DailyRewardsVersion = "drVer";
		public const string DayOfWeekRewardsVersion = "dwkRwdVer";
		public const string DailyRewardsFriendBonusVersion = "drFrndBnsVer";

    }
}
