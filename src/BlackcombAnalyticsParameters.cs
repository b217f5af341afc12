/// <summary>
/// Holds the parameter keys as public const strings under topic headings. These cover balances and
/// their changes, player, store, world and quest position, character slots, PVP, sacrifice,
/// challenges, fragments, account counters and reward sequence. Values are compiled into callers,
/// and several differ from their identifiers, so code that matches recorded text must use the
/// values shown. The Affect group holds parts rather than whole keys: two prefixes and six
/// suffixes.
/// </summary>
public static class BlackcombAnalyticsParameters
{
    // Balance
    public const string Soft_Currency_Balance       = "Soft_Currency_Balance";
    /// <summary>
    /// The balance keys and the change keys below form matching sets of six, with the same
    /// currencies in the same order, e.g. Stamina_Balance beside Stamina_Change.
    /// </summary>
    public const string Hard_Currency_Balance       = "Hard_Currency_Balance";
    public const string Social_Currency_Balance     = "Social_Currency_Balance";
    public const string PVP_Currency_Balance        = "PVP_Currency_Balance";
    public const string Stamina_Balance             = "Stamina_Balance";
    public const string PVP_Stamina_Balance         = "PVP_Stamina_Balance";

    // Currency Change
    public const string Soft_Currency_Change        = "Soft_Currency_Change";
    public const string Hard_Currency_Change        = "Hard_Currency_Change";
    public const string Social_Currency_Change      = "Social_Currency_Change";
    public const string PVP_Currency_Change         = "PVP_Currency_Change"; 
    public const string Stamina_Change              = "Stamina_Change";
    public const string PVP_Stamina_Change          = "PVP_Stamina_Change";

    // Player
    public const string Player_Level                = "Player_Level";
    public const string Player_XP                   = "Player_XP";
    public const string Player_Energy               = "Player_Energy";

    // Store
    public const string SKU                         = "SKU";
    public const string Currency_Type               = "Currency_Type";
    public const string Currency_Cost               = "Currency_Cost";

    // PVP
    public const string Analytics_ID                = "Analytics_ID";

    // World & Quests
    public const string Difficulty                  = "Difficulty";

    // This
    public const string This_World_Name             = "This_World_Name";
    /// <summary>
    /// The "This_" keys and the unprefixed keys under Last name the same levels with distinct text,
    /// e.g. "This_World_Name" versus "World_Name". Story appears only in the This set.
    /// </summary>
    public const string This_World_Number           = "This_World_Number";
    public const string This_Location_Name          = "This_Location_Name";
    public const string This_Location_Number        = "This_Location_Number";
    public const string This_Quest_Name             = "This_Quest_Name";
    public const string This_Quest_Number           = "This_Quest_Number";
    public const string This_Story_Name             = "This_Story_Name";
    public const string This_Story_Number           = "This_Story_Number";

    // Last
    public const string World_Name                  = "World_Name";
    public const string World_Number                = "World_Number";
    public const string Location_Name               = "Location_Name";
    public const string Location_Number             = "Location_Number";
    public const string Quest_Name                  = "Quest_Name";
    public const string Quest_Number                = "Quest_Number";

    public const string Result                      = "Result";

    // Affect
    public const string Eddie_Prefix                = "Eddie";
    public const string Ally_Prefix                 = "Ally";
    /// <summary>
    /// Suffixes start with an underscore and prefixes do not, so joining one of each gives a single
    /// separator: "Ally" + "_Health" yields "Ally_Health", and "Eddie" + "_Star" yields
    /// "Eddie_Star".
    /// </summary>
    public const string Id_Suffix                   = "_Id";
    public const string Health_Suffix               = "_Health";
    public const string Level_Suffix                = "_Level";
    public const string Star_Suffix                 = "_Star";
    public const string Name_Suffix                 = "_Name";
    public const string Class_Suffix                = "_Class";

    // Consume
    public const string Level                       = "Level";
    /// <summary>
    /// Level, Type and Star_Rating are whole keys; Level ("Level") differs from Level_Suffix
    /// ("_Level") only by the leading underscore.
    /// </summary>
    public const string Type                        = "Type";
    public const string Star_Rating                 = "Star_Rating";

    // Potrait
    public const string Name                        = "Name";

    // Rune
    public const string Source                      = "Source";
    public const string Affinity                    = "Affinity";

    // Shop
    public const string Product_Key                 = "Product_Key";

    // FPS
    public const string Loot_Value                  = "Loot_Value";
    public const string Framerate                   = "Framerate";

    // PVP
    public const string Gamemode                    = "Gamemode";
    /// <summary>
    /// Gamemode's text is "Gamemode", in a different case from the "GameMode_" identifiers in
    /// BlackcombAnalyticsConstants, whose values are unrelated strings such as "Campaign".
    /// </summary>
    public const string Match_Id                    = "Match_Id";
    public const string Round                       = "Round";
    public const string Revives                     = "Revives";
    public const string Win_Streak                  = "Win_Streak";
    public const string Division                    = "Division";
    public const string Rank                        = "Rank";
    public const string Victory_Points              = "Victory_Points";

    // Sacrifice
    public const string Sacrifice_Points            = "Sacrifice_Points";
    /// <summary>
    /// Sacrifice_Eddies emits "Sacrifice_Eddie_Count", which is separate from the plain Eddie_Count
    /// key further down.
    /// </summary>
    public const string Sacrifice_Eddies            = "Sacrifice_Eddie_Count";
    public const string Sacrifice_Sequence          = "Sacrifice_Sequence";

    // Challenges
    public const string Daily_Challenge_ID          = "Daily Challenge ID";
    /// <summary>
    /// The challenge id keys use spaces, "Daily Challenge ID" and "Mission Challenge ID", unlike
    /// the underscored keys around them.
    /// </summary>
    public const string Mission_Challenge_ID        = "Mission Challenge ID";

    // Fragments
    public const string Fragment_Source             = "Fragment_Collection_Source";
    /// <summary>
    /// Fragment_Source emits "Fragment_Collection_Source" and Fragment_Reward_DefId emits
    /// "Fragment_Reward_ItemDefId"; the other fragment keys repeat their identifiers.
    /// </summary>
    public const string Fragment_Id                 = "Fragment_Id";
    public const string Fragment_Type               = "Fragment_Type";
    public const string Fragment_Reward_DefId       = "Fragment_Reward_ItemDefId";
    public const string Fragment_Reward_Quantity    = "Fragment_Reward_Quantity";
    public const string Fragment_Claim_Cost         = "Fragment_Claim_Cost";
    public const string Fragment_From_Quantity      = "Fragment_From_Quantity";
    public const string Fragment_Current_Quantity   = "Fragment_Current_Quantity";

    /// <summary>
    /// Eddie_Count, Character_Count and Talisman_Count each emit their own name, as do
    /// Talisman_Slot and the HighestLevel keys below.
    /// </summary>
    public const string Eddie_Count                 = "Eddie_Count";
    public const string Character_Count             = "Character_Count";
    public const string Talisman_Count              = "Talisman_Count";
    public const string Talisman_Slot               = "Talisman_Slot";
    /// <summary>
    /// Starter_Purchased and L_Starter_Purchased emit "StarterPack_Purchased" and
    /// "L_StarterPack_Purchased", adding the "Pack" that the identifiers omit.
    /// </summary>
    public const string Starter_Purchased           = "StarterPack_Purchased";
    public const string L_Starter_Purchased         = "L_StarterPack_Purchased";
    public const string Battle_Party                = "Battle_Party";
    public const string IAP_Transactions_Done       = "IAP_Transactions_Done";
    public const string Quests_Cleared              = "Quests_Cleared";
    public const string Skull_Count                 = "Skull_Count";
    public const string Character_HighestLevel      = "Character_HighestLevel";
    public const string Talisman_HighestLevel       = "Talisman_HighestLevel";
    /// <summary>
    /// Match_First_Played and Match_First_Cleared are parameter keys, distinct from the
    /// BNW_First_Played event in BlackcombAnalyticsEvents.
    /// </summary>
    public const string Match_First_Played          = "Match_First_Played";
    public const string Match_First_Cleared         = "Match_First_Cleared";

    // Reward Gifterator
    public const string Reward_Sequence             = "Reward_Sequence";
    public const string Days_From_Start             = "Days_From_Start";
    public const string Rewards_Collected           = "Rewards_Collected";
    public const string Rewards_Next_Available      = "Rewards_Next_Available";
}
