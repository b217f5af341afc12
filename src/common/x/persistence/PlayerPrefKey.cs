/*
 * Key strings for values kept in local player preferences, grouped by feature: notification state,
 * starter pack timing, requirement hashes, and flags for screens and popups already seen. The
 * values are the stored keys themselves, so changing one leaves any data saved under the old
 * string unreachable.
 */
namespace common.x.persistence
{
    /// <summary>
    ///     Common/standard keys used with the Unity PlayerPrefs
    /// </summary>
    public static class PlayerPrefKey
    {
        /// <summary>
        /// Notification keys for souls and for items.
        /// </summary>
        public const string NOTIFICATIONS_SOUL                      = "IngameSoulNotifications";
        public const string NOTIFICATIONS_ITEM                      = "IngameItemsNotifications";

        /// <summary>
        /// Difficulty notifications use two keys, one for new entries and one for entries already
        /// notified.
        /// </summary>
        public const string NOTIFICATIONS_NEW_DIFF                  = "IngameDifficultyNotifications";
        public const string NOTIFICATIONS_DIFF_NOTIF                = "IngameNotifiedDifficultyNotifications";

        public const string NOTIFICATIONS_SECRET_LOCATION           = "IngameSecretLocationNotifications";
        public const string NOTIFICATIONS_REQUEST                   = "IngameRequestNotifications";

        public const string NOTIFICATIONS_COMPLETED_DAILY           = "IngameCompletedChallengesNotifications";
        public const string NOTIFICATIONS_COMPLETED_ACHVS           = "IngameCompletedAchievementsNotifications";
        /// <summary>
        /// Shares its exact string with NOTIFICATIONS_COMPLETED_ACHVS, so both constants read and
        /// write the same stored entry.
        /// </summary>
        public const string NOTIFICATIONS_NEW_ACHIEVEMENTS          = "IngameCompletedAchievementsNotifications";
        public const string NOTIFICATIONS_CHALLENGES_RESET          = "IngameResetDailyChallengesNotification";
        public const string NOTIFICATIONS_DC_SAVED_ENDTIME          = "IngameEndTimeDailyChallengesNotification";

        /// <summary>
        /// Fragment keys follow the same split: new types, new claims, and types already notified.
        /// </summary>
        public const string NOTIFICATIONS_FRAG_TYPES_NEW            = "IngameFragmentTypesNotifications";
        public const string NOTIFICATIONS_FRAG_CLAIMS_NEW          = "IngameFragmentClaimsNotifications";
        public const string NOTIFICATIONS_FRAG_TYPES_NOTIF          = "IngameNotifiedFragmentTypesNotifications";

        public const string NOTIFICATIONS_SIMPLE                    = "SimpleNotifications";
        public const string NOTIFICATION_PVP_RESET                  = "PVPResetNotification";

        public const string NOTIFICATIONS_PUSHED                    = "PushedNotifications";

        /// <summary>
        /// Two starter pack times are stored separately: when the offer was last shown and when it
        /// started.
        /// </summary>
        public const string STARTER_PACK_LAST_SHOWN                 = "StarterPackLastShownTime";
        public const string STARTER_PACK_START_TIME                = "StarterPackOfferStartTime";

        /// <summary>
        /// Requirement hashes for sacrifice and vortex, kept under separate keys.
        /// </summary>
        public const string SACRIFICE_REQ_HASH                      = "SacrificeReqHash";
        public const string VORTEX_REQ_HASH                         = "vortexReqHash";

        public const string SACRIFICE_UNLOCK_POPUP                  = "SacrificePopUpSeen";

        public const string TEAMDECK_PVPOFF_FLAG                     = "TeamDecksPVPOff";    

        /// <summary>
        /// Seen markers for the BNW and LOL unlock popups, unlock screens and badges.
        /// </summary>
        public const string BNW_UNLOCK_POPUP_SEEN                    = "BNWPopUpSeen";
        public const string BNW_UNLOCK_SCREEN_SEEN                   = "BNWUnlockScreenSeen";
        public const string LOL_UNLOCK_SCREEN_SEEN                   = "LOLUnlockScreenSeen";
        public const string BNW_BADGES_SEEN                          = "BNWBadgesSeen";

        /// <summary>
        /// Seen markers for the PvP store, the reward tab and the button.
        /// </summary>
        public const string PVP_STORE_SEEN                           = "PVPStoreSeen";
        public const string PVP_REWARD_TAB_SEEN                      = "PVPRewardTabSeen";
        public const string PVP_BTN_SEEN                             = "PVPBtnSeen";
    }
}
