/*
 * Declares the authenticated POST exchange for async PVP rankings, whose request has no fields;
 * the response holds a result code and three separate AsyncPVPRankingPlayerDTO lists named
 * opponents, troopers and opponentsPrevious.
 */
using System.Collections.Generic;

using online.common;
using online.common.services;

namespace blackcomb.common.services.asyncpvp
{
    [RhAuthenticated]
    [RhRoute ("/asyncPVPRanking", "POST")]
    public class AsyncPVPRankingRequest
    {
    }

    public class AsyncPVPRankingResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string PlayerBanned = "Player_Bannded";
        }

        public string result { get; set; }
        public List<AsyncPVPRankingPlayerDTO> opponents { get; set; }
        public List<AsyncPVPRankingPlayerDTO> troopers { get; set; }
        public List<AsyncPVPRankingPlayerDTO> opponentsPrevious { get; set; }
    }
}
