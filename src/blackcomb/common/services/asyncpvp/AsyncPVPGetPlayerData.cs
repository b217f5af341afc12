/*
 * Declares the authenticated POST exchange that returns the caller's async PVP standing, together
 * with its value types: AsyncPVPPlayerStatValues holds rank, points, tier and attack/defence win
 * and total counts, and AsyncPVPDefRatioValue pairs a period number with a value.
 */
using online.common;
using online.common.services;

namespace blackcomb.common.services.asyncpvp
{
    [RhRoute ("/asyncPVPGetPlayerData", "POST")]
    [RhAuthenticated]
    public class AsyncPVPGetPlayerDataRequest
    {
    }

    public class AsyncPVPPlayerStatValues
    {
        public int rank { get; set; }
        public int points { get; set; }
        public int tier { get; set; }

        public int attackWin { get; set; }
        public int attackTotal { get; set; }
        public int defenceWin { get; set; }
        public int defenceTotal { get; set; }
    }

    public class AsyncPVPDefRatioValue
    {
        public int period { get; set; }
        public int value { get; set; }
    }

    public class AsyncPVPGetPlayerDataResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string FailurePlayerNotExist = "Failure_Player_NotExitst";
            public const string NoAPVPUserState = "No_APVP_UserState";
            public const string PlayerBanned = "Player_Bannded";
            public const string UNSUPPORTED_VERSION = "Unsupported_Version";
        }

        /// <summary>
        /// Legitimacy.UNSUPPORTED_VERSION is "UnsupportedVersion" while Result.UNSUPPORTED_VERSION
        /// is "Unsupported_Version", so the two constants are not interchangeable.
        /// </summary>
        public static class Legitimacy
        {
            public const string UNSUPPORTED_VERSION = "UnsupportedVersion";
        }

        public string result { get; set; }
        public AsyncPVPPlayerDTO player { get; set; }
        /// <summary>
        /// Carries a period reward response next to the player data, in the same type that the
        /// AsyncPVPPeriodReward exchange returns.
        /// </summary>
        public AsyncPVPPeriodRewardResponse rewardResp { get; set; }
    }
}
