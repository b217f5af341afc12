/// <summary>
/// Localisation keys of the home screen; each key is its own value.
/// </summary>
public static class StringKeys
{
	/// <summary>
	/// Each value repeats its name exactly, so a key can be searched for by either. Const values
	/// are copied into calling code at compile time, so changing a value needs its callers rebuilt.
	/// </summary>
	public const string AMAZING_FIND_1                        = "AMAZING_FIND_1";
	public const string BRAVE_NEW_WORLD_LOCKED                = "BRAVE_NEW_WORLD_LOCKED";
	public const string CANCEL                                = "CANCEL";
	public const string CHARACTER_SACRIFICE_UNLOCKED          = "CHARACTER_SACRIFICE_UNLOCKED";
	public const string COMING_SOON                           = "COMING_SOON";
	/// <summary>
	/// The value is matched as a string, so its spelling must stay identical to the key it names.
	/// </summary>
	public const string DAILY_CHALLENGS_DISABLE               = "DAILY_CHALLENGS_DISABLE";
	public const string DAILY_CHALLENGS_DISABLE_TEXT          = "DAILY_CHALLENGS_DISABLE_TEXT";
	public const string DNM_BNW_SEEN                          = "DNM_BNW_SEEN";
	public const string DUNGEONS_LOCKED                       = "DUNGEONS_LOCKED";
	public const string DUNGEONS_LOCKED_TEXT                  = "DUNGEONS_LOCKED_TEXT";
	public const string DUNGEONS_UI                           = "DUNGEONS_UI";
	public const string ENDS_IN                               = "ENDS_IN";
	public const string EVENT_REWARD_ERROR_TEXT               = "EVENT_REWARD_ERROR_TEXT";
	public const string EVENT_REWARD_ERROR_TITLE              = "EVENT_REWARD_ERROR_TITLE";
	public const string EVENT_REWARD_MANAGER_MISSING          = "EVENT_REWARD_MANAGER_MISSING";
	public const string FOLLOW_ON_TWITTER                     = "FOLLOW_ON_TWITTER";
	public const string FRIENDS_LOCKED                        = "FRIENDS_LOCKED";
	public const string GUEST_ACCOUNT_NAME                    = "GUEST_ACCOUNT_NAME";
	/// <summary>
	/// The _1 and _2 forms are separate constants, each its own key, not one key with a variant
	/// chosen at run time.
	/// </summary>
	public const string KEY_COMING_SOON_POPUP_1               = "KEY_COMING_SOON_POPUP_1";
	public const string KEY_COMING_SOON_POPUP_2               = "KEY_COMING_SOON_POPUP_2";
	public const string LOCATION_LOCKED                       = "LOCATION_LOCKED";
	public const string LOCATION_LOCKED_DESCRIPTION           = "LOCATION_LOCKED_DESCRIPTION";
	public const string ML_APVP_1_LOCKED_POPUP                = "ML_APVP_1_LOCKED_POPUP";
	public const string ML_APVP_1_LOCKED_POPUP_LINK           = "ML_APVP_1_LOCKED_POPUP_LINK";
	public const string ML_HARD_1                             = "ML_HARD_1";
	public const string ML_HERO_1                             = "ML_HERO_1";
	public const string ML_WORLD_UNLOCK_HARD_1                = "ML_WORLD_UNLOCK_HARD_1";
	public const string ML_WORLD_UNLOCK_HARD_2                = "ML_WORLD_UNLOCK_HARD_2";
	public const string MORE_WORLDS_LOCKED_1                  = "MORE_WORLDS_LOCKED_1";
	public const string MORE_WORLDS_LOCKED_2                  = "MORE_WORLDS_LOCKED_2";
	public const string NOTSIMPLE_TT                          = "NOTSIMPLE_TT";
	public const string NOT_TROOPER                           = "NOT_TROOPER";
	public const string NO_MORE_LOCATIONS_1                   = "NO_MORE_LOCATIONS_1";
	public const string NO_MORE_LOCATIONS_2                   = "NO_MORE_LOCATIONS_2";
	/// <summary>
	/// Has the same value as StringConstants.LOC_OK, but not StringTable.OK, which is button_ok.
	/// </summary>
	public const string OK                                    = "OK";
	public const string OMCOLLECTION                          = "OMCOLLECTION";
	public const string PLAY_MODE_SWITCH_BNW_MAP              = "PLAY_MODE_SWITCH_BNW_MAP";
	public const string PLAY_MODE_SWITCH_CAMPAIGN_MAP         = "PLAY_MODE_SWITCH_CAMPAIGN_MAP";
	public const string PLAY_MODE_SWITCH_DUNGEON_MAP          = "PLAY_MODE_SWITCH_DUNGEON_MAP";
	public const string PVP_BETA_ENABLED_VALUE                = "PVP_BETA_ENABLED_VALUE";
	public const string PVP_BETA_VARIABLE                     = "PVP_BETA_VARIABLE";
	public const string PVP_COMING_SOON                       = "PVP_COMING_SOON";
	public const string QUIT_MESSAGE                          = "QUIT_MESSAGE";
	public const string QUIT_TITLE_1                          = "QUIT_TITLE_1";
	public const string QUIT_TITLE_2                          = "QUIT_TITLE_2";
	public const string SEE_SKULL_MAP                         = "SEE_SKULL_MAP";
	public const string SPECIAL_OFFERS_MANAGER_MISSING        = "SPECIAL_OFFERS_MANAGER_MISSING";
	public const string STARTS_IN                             = "STARTS_IN";
	public const string THE_BRAVE_NEW_WORLD                   = "THE_BRAVE_NEW_WORLD";
	public const string TIME_RIFT                             = "TIME_RIFT";
	public const string TIME_RIFT_LOCKED_POPUP                = "TIME_RIFT_LOCKED_POPUP";
	/// <summary>
	/// Like the daily challenge keys, this value is matched exactly as written, for both the _1 and
	/// _2 keys.
	/// </summary>
	public const string WANNA_START_ADVENTURE_WITH_FRICENDS_1 = "WANNA_START_ADVENTURE_WITH_FRICENDS_1";
	public const string WANNA_START_ADVENTURE_WITH_FRICENDS_2 = "WANNA_START_ADVENTURE_WITH_FRICENDS_2";
	public const string YOUHAVENO                             = "YOUHAVENO";
}
