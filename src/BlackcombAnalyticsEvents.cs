/// <summary>
/// Provides the event names as public const strings under topic headings. These run from core
/// session events through monetization, quests, characters, PVP, sacrifice and fragments to reward
/// claims. Each value is compiled into its callers, so a changed value reaches them only after a
/// rebuild, while renaming an identifier leaves the emitted text unchanged. No two constants here
/// share a value, and most values repeat their identifier; the exceptions are noted below.
/// </summary>
public static class BlackcombAnalyticsEvents
{
    // Core
    public const string Session_Start                           = "Session_Start";
    /// <summary>
    /// The session values share the "Session_" prefix, and only the suffix tells Start, End, Paused
    /// and Resumed apart.
    /// </summary>
    public const string Session_End                             = "Session_End";
    public const string Session_Paused                          = "Session_Paused";
    public const string Session_Resumed                         = "Session_Resumed";
    public const string Load_Time                               = "Load_Time";
    public const string Logout                                  = "Logout";

    public const string App_Exception                           = "App_Exception";
    public const string Log_Error                               = "Log_Error"; 
    public const string Onboarding                              = "Onboarding"; 

    // Monetization
    public const string Real_Money_Purchase                     = "Real_Money_Purchase";
    public const string Virtual_Item_Purchase                   = "Virtual_Item_Purchase";
    public const string Economy                                 = "Economy";
    public const string Shop                                    = "Shop";

    // Consume
    public const string Soul_Use_All_Button_Tapped              = "Soul_Use_All_Button_Tapped"; 
    public const string Consume                                 = "Consume";

    // Sell
    public const string Sell                                    = "Sell";

    /// <summary>
    /// Action and Affect differ by one letter in both identifier and value, so using one in place
    /// of the other still compiles and emits the other event.
    /// </summary>
    public const string Action                                  = "Action";
    public const string Affect                                  = "Affect";

    // World & Quests
    public const string World_Unlocked                          = "World_Unlocked";
    /// <summary>
    /// World, Location and Quest each follow the same Unlocked, Selected and Finished pattern,
    /// while Story has only Selected.
    /// </summary>
    public const string World_Selected                          = "World_Selected";
    public const string World_Finished                          = "World_Finished";

    public const string Location_Unlocked                       = "Location_Unlocked";
    public const string Location_Selected                       = "Location_Selected";
    public const string Location_Finished                       = "Location_Finished";

    public const string Quest_Unlocked                          = "Quest_Unlocked"; 
    public const string Quest_Selected                          = "Quest_Selected";
    public const string Quest_Finished                          = "Quest_Finished";
    public const string Story_Selected                          = "Story_Selected";

    /// <summary>
    /// Reward shares only a prefix with Reward_Event_Claim, Reward_Interval_Claim and
    /// Reward_Interval_First_Interaction; they are four distinct strings.
    /// </summary>
    public const string Reward                                  = "Reward";
    public const string Battle                                  = "Battle"; 

    //Social
    public const string Social                                  = "Social";

    // Character
    public const string New_Character                           = "New_Character";
    public const string Character_Level_Up                      = "Character_Level_Up";
    public const string Character_Powered_Up                    = "Character_Powered_Up";
    public const string Character_Evolved                       = "Character_Evolved";
    public const string Party_Selection                         = "Party_Selection";   

    // Player Profile
    public const string Player_Level_Up                         = "Player_Level_Up";
    public const string Player_Stats_Up                         = "Player_Stats_Up";
    /// <summary>
    /// View_Skills here and Viewed_Skill under the special events are different strings, and
    /// picking the wrong one still compiles.
    /// </summary>
    public const string View_Skills                             = "View_Skills";
    public const string View_Stats                              = "View_Stats";
    public const string Gacha_Summon                            = "Gacha_Summon";
    /// <summary>
    /// The value spells "of" in lower case, "Book_of_Souls_Selected", unlike the identifier, so
    /// lookups by text must use that casing.
    /// </summary>
    public const string Book_Of_Souls_Selected                  = "Book_of_Souls_Selected";
    public const string Add_Slot                                = "Add_Slot";

    // Rune
    public const string Rune_Selected                           = "Rune_Selected";

    // Talisman
    public const string Talisman_Viewed                         = "Talisman_Viewed";
    /// <summary>
    /// The talisman events cover Viewed, Unequipped, Equipped, Swapped, Powered_Up and Evolved,
    /// reusing the Powered_Up and Evolved wording of the character events.
    /// </summary>
    public const string Talisman_Unequipped                     = "Talisman_Unequipped";
    public const string Talisman_Equipped                       = "Talisman_Equipped";
    public const string Talisman_Swapped                        = "Talisman_Swapped";
    public const string Talisman_Powered_Up                     = "Talisman_Powered_Up";
    public const string Talisman_Evolved                        = "Talisman_Evolved";

    // Options
    public const string Change_Settings                         = "Change_Settings";

    // Filters
    public const string Filter                                  = "Filter";

    // Special Events
    public const string Quest_Info_Selected                     = "Quest_Info_Selected";
    public const string Level_Modifiers_Info                    = "Level_Modifiers_Info";
    public const string Level_Drop_Info                         = "Level_Drop_Info";
    public const string Viewed_Skill                            = "Viewed_Skill";
    public const string Code_Redemption                         = "Code_Redemption";
    /// <summary>
    /// Daily_Reward has different text from BlackcombAnalyticsConstants.ItemSource_DailyReward, so
    /// the event name and the item source cannot stand in for each other.
    /// </summary>
    public const string Daily_Reward                            = "Daily_Reward";
    public const string Trooper_Rental                          = "Trooper_Rental";
    public const string Screen_Viewed                           = "Screen_Viewed";
    /// <summary>
    /// Daily_Challenges is plural and underscored, whereas the challenge id parameter keys use
    /// spaced text such as "Daily Challenge ID".
    /// </summary>
    public const string Daily_Challenges   	                    = "Daily_Challenges";
    public const string Mission_Challenges                      = "Mission_Challenges";

    // Advertisement
    public const string Watch_Ad_Started                        = "Watch_Ad_Started";
    public const string Watch_Ad_Completed                      = "Watch_Ad_Completed";

    public const string PVP_Battle_Started			            = "PVP_Battle_Started";
    public const string PVP_Battle_Ended			            = "PVP_Battle_Ended";
    public const string PVP_Opponent_Refresh		            = "PVP_Opponent_Refresh";

    public const string News_Requested                          = "News_Requested";

    public const string Sacrifice_Start                         = "Sacrifice_Start";
    /// <summary>
    /// Sacrifice emits "Sacrifice_Performed", not "Sacrifice", so only that suffix tells it apart
    /// from Sacrifice_Start and Sacrifice_Character.
    /// </summary>
    public const string Sacrifice			                    = "Sacrifice_Performed";
    public const string Sacrifice_Character			            = "Sacrifice_Character";

    /// <summary>
    /// Vortex emits "Vortex_Achieved"; the identifier alone does not show the suffix.
    /// </summary>
    public const string Vortex	                                = "Vortex_Achieved";

    /// <summary>
    /// The fragment events begin "Fragments_" with an s, while the fragment parameter keys begin
    /// "Fragment_", so the two prefixes do not match.
    /// </summary>
    public const string Fragments_Claim                         = "Fragments_Claim";
    public const string Fragments_Collect                       = "Fragments_Collect";
    public const string Fragments_Convert                       = "Fragments_Convert";

    public const string BNW_Unlocked                            = "BNW_Unlocked";
    public const string BNW_First_Played                        = "BNW_First_Played";
    public const string Match_Team_Character                   = "Match_Team_Character";
    
    public const string Reward_Event_Claim                      = "Reward_Event_Claim";

    /// <summary>
    /// The interval reward has two events, the claim and a first-interaction one, both starting
    /// with "Reward_Interval_".
    /// </summary>
    public const string Reward_Interval_Claim                   = "Reward_Interval_Claim";
    public const string Reward_Interval_First_Interaction       = "Reward_Interval_First_Interaction";
}
