/*
 * Declares two authenticated POST exchanges about the defence history: one returns the attackers
 * as AsyncPVPAttackerDTO entries with a result code, the other returns only a count in
 * newHistoryCount.
 */
using System.Collections.Generic;

using online.common;
using online.common.services;
using blackcomb.common.services.players;

namespace blackcomb.common.services.asyncpvp
{
    [RhAuthenticated]
    [RhRoute ("/asyncPVPDefHistory", "POST")]
    public class AsyncPVPDefHistoryRequest
    {
        public string clientVersion { get; set; }
    }

    public class AsyncPVPDefHistoryResponse
    {
        public AsyncPVPDefHistoryResponse ()
        {
        }

        /// <summary>
        /// String codes for result; PlayerBanned has the same value as the PlayerBanned constant in
        /// the other async PVP responses.
        /// </summary>
        public static class Result
        {
            public const string Success = "Success";
            public const string PlayerBanned = "Player_Bannded";
            public const string NoAPVPStateFound = "No_APVPState_Found";
        }

        /// <summary>
        /// Starts null; nothing in this class creates the list.
        /// </summary>
        public List<AsyncPVPAttackerDTO> Opponents { get; set; }
        public string result { get; set; }
    }

    [RhAuthenticated]
    [RhRoute ("/asyncPVPNewHistoryCount", "POST")]
    public class AsyncPVPNewHistoryCountRequest
    {
    }

    public class AsyncPVPNewHistoryCountResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string PlayerBanned = "Player_Bannded";
        }

        public string result { get; set; }
        public int newHistoryCount { get; set; }
    }
}
