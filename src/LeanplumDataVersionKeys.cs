/// <summary>
/// The Leanplum variables that carry the data versions: the same names as
/// blackcomb.common.versioning.DataVersionKeys, with the Leanplum variable of each as value.
/// </summary>
public static class LeanplumDataVersionKeys
{
	/// <summary>
	/// Each value is a full Leanplum variable path matched as an exact string; the values don't
	/// follow from the constant names, e.g. CharacterSellLootVersion is
	/// "dataVersions.charSellLoot".
	/// </summary>
	public const string QuestLootVersion = "dataVersions.questLoot";
	/// <summary>
	/// The name has a singular Override, while the value has a plural overrides.
	/// </summary>
	public const string QuestLootOverrideVersion = "dataVersions.questLootOverrides";
	public const string StoryLootVersion = "dataVersions.storyLoot";
	public const string ApvpLootVersion = "dataVersions.apvpLoot";
	public const string SoulLootVersion = "dataVersions.soulLoot";
	public const string SacrificeLootVersion = "dataVersions.sacrificeLoot";
	public const string SacrificeVortexLootVersion = "dataVersions.sacrificeVortexLoot";
	public const string KillLootVersion = "dataVersions.killLoot";
	public const string TrooperRentalLootVersion = "dataVersions.trooperRentalLoot";
	/// <summary>
	/// The value is "s15Rewards", plural, while the name is singular with a Version suffix.
	/// </summary>
	public const string S15RewardVersion = "dataVersions.s15Rewards";
	public const string NewPlayerRewardVersion = "dataVersions.newPlayerRewards";
	/// <summary>
	/// StarterPack and LStarterPack have no Version suffix; LStarterPack's value keeps its capital
	/// L, unlike every other segment here.
	/// </summary>
	public const string StarterPack = "dataVersions.starterPack";
	public const string LStarterPack = "dataVersions.LStarterPack";
	public const string CharacterSellLootVersion = "dataVersions.charSellLoot";
	public const string TalismanSellLootVersion = "dataVersions.taliSellLoot";
	public const string ShardSellLootVersion = "dataVersions.shardSellLoot";
	public const string RuneSellLootVersion = "dataVersions.runeSellLoot";
	public const string CharacterPowerupLootVersion = "dataVersions.charPowerupLoot";
	public const string TalismanPowerupLootVersion = "dataVersions.taliPowerupLoot";
	/// <summary>
	/// These two sit under "playerrank." rather than "dataVersions.", and the next two under
	/// "sacrifice.".
	/// </summary>
	public const string PlayerStaminaVersion = "playerrank.staminaVersion";
	public const string PlayerXpVersion = "playerrank.xpVersion";
	public const string SacrificeTiersVersion = "sacrifice.tierVersion";
	public const string VortexTiersVersion = "sacrifice.vortexVersion";
	/// <summary>
	/// The last three go back to the "dataVersions." prefix.
	/// </summary>
	public const string DailyRewardsVersion = "dataVersions.dailyReward";
	public const string DayOfWeekRewardsVersion = "dataVersions.dayOfWeekReward";
	public const string DailyRewardsFriendBonusVersion = "dataVersions.dailyRewardFriendBonus";
}
