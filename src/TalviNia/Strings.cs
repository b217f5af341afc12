/*
 * Constants only. Two reuse other constants, ScreenManager's loading overlay key and AppConfig's
 * store URL, and change along with them.
 */
namespace TalviNia
{
	// Class: Strings
	//
	// Screen names, app states, loc keys and texts the quest, rate-app and notification code share.
	//
	public static class Strings
	{
		public const string CURRENCY_OVERLAY = "CurrencyOverlayScreen";
		public const string LOADING_OVERLAY = ScreenManager.LoadingScreenOverlayKey;

		public const string APP_STATE_SHOW_QUEST_SCREEN = "Quest";

		/// <summary>
		/// Loc keys whose values are the same as their names.
		/// </summary>
		public const string SCREEN_QUEST_LOCKED_POPUP_TITLE = "SCREEN_QUEST_LOCKED_POPUP_TITLE";
		public const string SCREEN_QUEST_LOCKED_POPUP_BODY = "SCREEN_QUEST_LOCKED_POPUP_BODY";
		public const string SCREEN_STORY_LOCKED_POPUP_TITLE = "SCREEN_STORY_LOCKED_POPUP_TITLE";
		public const string SCREEN_STORY_LOCKED_POPUP_BODY = "SCREEN_STORY_LOCKED_POPUP_BODY";

		/// <summary>
		/// Section ids whose values differ from their constant names, so code elsewhere must use
		/// the values as written.
		/// </summary>
		public const string HOME_SECTION_DUNGEONS = "timerift";
		public const string HOME_SECTION_LIVEEVENTS = "bnwworld";

		public const string RATE_APP_POPUP_TITLE_LABEL = "RATE_APP_POPUP_TITLE_LABEL";
		public const string RATE_APP_POPUP_DESCRIPTION_LABEL = "RATE_APP_POPUP_DESCRIPTION_LABEL";
		public const string RATE_APP_POPUP_BUTTON_1_LABEL = "RATE_APP_POPUP_BUTTON_1_LABEL";
		public const string RATE_APP_POPUP_BUTTON_2_LABEL = "RATE_APP_POPUP_BUTTON_2_LABEL";
		/// <summary>
		/// Named for Google Play, but holds whatever AppConfig.storeUrl is.
		/// </summary>
		public const string RATE_APP_POPUP_GOOGLE_PLAY_URL = AppConfig.storeUrl;

		/// <summary>
		/// Written as display text with spaces, unlike the upper-case loc keys above.
		/// </summary>
		public const string Notification_SoulchaserGift = "Soulchaser Gift";
		public const string DailyNotification_Stamina = "Stamina Refilled";
		public const string Notification_NewLocation = "New Location";
	}
}
