/// <summary>
/// Supplies shared string values for currencies, item sources and game modes as compile-time
/// constants, so a changed value reaches callers only after they are rebuilt.
/// </summary>
public static class BlackcombAnalyticsConstants 
{
    public const string Gold = "Gold";
    public const string Premium = "Premium";
    /// <summary>
    /// Slot_Expansion and Stamina_Generator use a space, not an underscore, so their text is "Slot
    /// Expansion" and "Stamina Generator".
    /// </summary>
    public const string Slot_Expansion = "Slot Expansion";

    /// <summary>
    /// Social has the same text as BlackcombAnalyticsEvents.Social, so the two compare equal as
    /// strings.
    /// </summary>
    public const string Social = "Social";
    public const string Stamina = "Stamina";
    public const string Stamina_Generator = "Stamina Generator";
    public const string None = "None";

    public const string APVPCoint = "APVP Coin";
    public const string APVPTicket = "APVP Ticket";

    public const string ItemSource_MatchLoot = "ItemSource_MatchLoot";
    public const string ItemSource_Store = "ItemSource_Store";
    public const string ItemSource_Store_Arena = "ItemSource_Store_Arena";
    public const string ItemSource_Store_Trooper = "ItemSource_Store_Trooper";
    public const string ItemSource_Quest_Skull = "ItemSource_Quest_Skull";
    public const string ItemSource_Quest_Campaign = "ItemSource_Quest_Campaign";
    public const string ItemSource_Dungeon_LOL = "ItemSource_Dungeon_LOL";
    public const string ItemSource_Dungeon_BNW = "ItemSource_Dungeon_BNW";
    public const string ItemSource_PVP_Battle = "ItemSource_PVP_Battle";
    public const string ItemSource_PVP_Weekly = "ItemSource_PVP_Weekly";
    public const string ItemSource_Challenge = "ItemSource_Challenge";
    public const string ItemSource_DailyReward = "ItemSource_DailyReward";
    public const string ItemSource_Sacrifice = "ItemSource_Sacrifice";

    // Game Modes
    public const string GameMode_Quest_Campaign = "Campaign";
    /// <summary>
    /// Game-mode values differ from the item-source ones: the skull quest mode is "Skull Quest",
    /// while its source is "ItemSource_Quest_Skull".
    /// </summary>
    public const string GameMode_Quest_Skull = "Skull Quest";
    public const string GameMode_Dungeon_LOL = "Dungeon_LOL";
    public const string GameMode_Dungeon_BNW = "Dungeon_BNW";
}
