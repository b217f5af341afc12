/*
 * Declares three authenticated POST exchanges. The first fetches an opponent's defence team as a
 * PlayerPartyRecord, the second fetches a user's defence team as item slot references for display,
 * and the third fetches the command log of a recorded match. Each response pairs a string result
 * with its payload and defines its own Result codes.
 */
using online.common;
using online.common.services;
using blackcomb.common.services.players;

namespace blackcomb.common.services.asyncpvp
{
    [RhAuthenticated]
    [RhRoute ("/asyncPVPGetDefenseTeam", "POST")]
    public class AsyncPVPGetDefenseTeamRequest
    {
        public long userId { get; set; }
        /// <summary>
        /// Nullable, so a request can leave it out; AsyncPVPMatchStartRequest has the same optional
        /// field.
        /// </summary>
        public long? revengeMatchzReportId { get; set; }
    }

    /// <summary>
    /// Takes only the target userId, with no revenge report id, and its response lists item slots
    /// rather than a full party.
    /// </summary>
    [RhRoute ("/asyncPVPGetUIDefenseTeam", "POST")]
    [RhAuthenticated]
    public class AsyncPVPGetUIDefenseTeamRequest
    {
        public long userId { get; set; }
    }

    public class AsyncPVPGetDefenseTeamResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string NoAPVPStateFound = "No_APVPState_Found";
            public const string FailureTeamInvalid = "Failure_Team_Invalid";
            public const string AlreadyPlayed = "Already_Played";
            public const string PlayerBanned = "Player_Bannded";
        }

        public string result { get; set; }
        public PlayerPartyRecord defenseTeam { get; set; }
    }

    [RhAuthenticated]
    [RhRoute ("/asyncPVPGetReplayInforRequest", "POST")]
    public class AsyncPVPGetReplayInfoRequest
    {
        /// <summary>
        /// Carries only the report id; the replay comes back as the commandLogData string in
        /// AsyncPVPGetReplayInfoResponse.
        /// </summary>
        public long matchzReportID { get; set; }

		public static void GenerateScenarioData ()
		{
		}
    }

    public class AsyncPVPGetReplayInfoResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string FailureMatchzReportIDInvalid = "Failure_MatchzReportID_Invalid";
            public const string FailureNoCommandLogData = "Failure_No_CommandLogData";
            public const string FailureReplayOutOfDate = "Failure_ReplayOutOfDate";
            public const string PlayerBanned = "Player_Bannded";
        }

        public string result { get; set; }
        public string commandLogData { get; set; }
    }

    /// <summary>
    /// One entry of uiDisplayDefenseTeam: itemSlot_id is nullable, so an entry can exist without a
    /// slot id, while itemSlotSequence always has a value.
    /// </summary>
    public class ItemAssignedToDefenseTeam
    {
        public long? itemSlot_id { get; set; }
        public long itemSlotSequence { get; set; }
    }

    public class AsyncPVPGetUIDefenseTeamResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string FailureTeamInvalid = "Failure_Team_Invalid";
            public const string PlayerBanned = "Player_Bannded";
        }

        public string result { get; set; }
        public ItemAssignedToDefenseTeam[] uiDisplayDefenseTeam { get; set; }
    }
}
