/*
 * Declares the authenticated POST exchange that reports a finished async PVP match. The request
 * sends the match id, its outcome, the command log with last frame hash and frame count, killed
 * character definitions, per-player stats, used skills and event names. The response returns the
 * result code, item and loot rewards, the player, old and new VP for both sides, divisions,
 * streak, stats, challenges and a period reward.
 */
using System.Collections.Generic;

using online.common;
using online.common.services;
using online.common.services.itemtx;
using online.common.services.matches;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using blackcomb.common.services.loot;
using blackcomb.common.services.challenges;

namespace blackcomb.common.services.asyncpvp
{
    [RhRoute ("/asyncPVPMatchEnd", "POST")]
    [RhAuthenticated]
    public class AsyncPVPMatchEndRequest
    {
        public long matchId { get; set; }
        /// <summary>
        /// Named in full: the same MatchOutcome type that AsyncPVPAttackerDTO uses for its
        /// outcomes.
        /// </summary>
        public online.common.services.matches.MatchOutcome matchOutcome { get; set; }
        public string commandLogString { get; set; }
        public ulong lastFrameHash { get; set; }
        public int frameCount { get; set; }
        public long[] killedCharacterDefIds { get; set; }
        public SubmitMatchReportRequest.PlayerStat[] playerStats { get; set; }
        public string clientVersion { get; set; }

        public Dictionary<string, string> usedSkills { get; set; }

        public string PlayedEvent { get; set; }
        public string WonEvent { get; set; }
    }

    public class AsyncPVPMatchEndResponse
    {
        /// <summary>
        /// Creates lootOutput up front, so a new response always has a LootTableEvaluatorOutput to
        /// fill; every other reference property starts null.
        /// </summary>
        public AsyncPVPMatchEndResponse ()
        {
            lootOutput = new LootTableEvaluatorOutput ();
        }

        public static class Result
        {
            public const string Success = "Success";
            public const string FailureMatchMemberNotFound = "Failure_Match_Member_Not_Found";
            public const string FailureMatchNotFound = "Failure_Match_Not_Found";
            public const string FailuerLootTable = "Failuer_Loot_Table";
            public const string FailureDecodingParty = "Failure_Decoding_Party";
            public const string FailureAlreadyReported = "Failure_Already_Reported";
            public const string FailureReportingPlayerNotFound = "Failure_Reporting_Player_Not_Found";
            public const string FailureUnknownError = "Failure_Unknow_Error";
        }

        public string result { get; set; }
        public ItemTxResponse rewards { get; set; }
        public BlackcombPlayerDTO player { get; set; }
        public LootTableEvaluatorOutput lootOutput { get; set; }

        /// <summary>
        /// VP before and after the match for the player and, in the Opponent pair, for the
        /// opponent. The change is new minus old, so oldVP 1200 and newVP 1230 is a gain of 30.
        /// </summary>
        public int oldVP { get; set; }
        public int newVP { get; set; }
        public int oldVPOpponent { get; set; }
        public int newVPOpponent { get; set; }

        public int division { get; set; }
        public int divisionOpponent { get; set; }

        public int streakCount { get; set; }

        public AsyncPVPStats playerStats { get; set; }

        public FetchChallengeResponse challengeResponse { get; set; }

        public AsyncPVPPeriodRewardResponse rewardResp { get; set; }
    }
}
