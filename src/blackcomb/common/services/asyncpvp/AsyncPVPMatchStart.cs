/*
 * Declares the authenticated POST exchange that starts an async PVP match against a chosen
 * opponent, optionally tied to a recorded match report. The request carries the attacking party
 * and a team deck update. The response returns the result code, active modifiers, the item
 * transaction output, the match start data, challenge state and the team deck update response.
 */
using online.common;
using online.common.services;
using online.common.services.itemtx;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using blackcomb.common.services.challenges;

namespace blackcomb.common.services.asyncpvp
{
    [RhAuthenticated]
    [RhRoute ("/asyncPVPMatchStart", "POST")]
    public class AsyncPVPMatchStartRequest
    {
        /// <summary>
        /// Nullable, as in AsyncPVPGetDefenseTeamRequest, so an ordinary start can leave it out.
        /// </summary>
        public long? revengeMatchzReportId { get; set; }
        public long opponentUserId { get; set; }
        public BlackcombPartyDTO userPartyDto { get; set; }
        /// <summary>
        /// Travels with the party in the same call; the deck update result comes back in
        /// teamDeckResp.
        /// </summary>
        public BlackcombUpdateTeamDecksRequest teamDeckReq { get; set; }

        public static void get_starterSeen ()
        {
        }
    }

    public class AsyncPVPMatchStartResponse
    {
        public string result { get; set; }
        public int[] activeModifiers { get; set; }
        public ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
        public BlackcombMatchStartDto matchDto { get; set; }
        public FetchChallengeResponse challengeResponse { get; set; }
        public BlackcombUpdateTeamDecksReponse teamDeckResp { get; set; }

        public static class Result
        {
            public const string Success = "Success";
            public const string AlreadyPlayed = "Already_Played";
            public const string RevengeRestricted = "RevengeRestricted";
            public const string NotEnoughCurrency = "Not_Enough_Currency";
            public const string FailureOpponentNotFound = "Failure_Opponent_Not_Found";
            public const string FailureVerifyParty = "Failure_Verify_Party";
            public const string FailureStartMatch = "Failure_Start_Match";
            public const string PlayerBanned = "Player_Bannded";
        }
    }
}
