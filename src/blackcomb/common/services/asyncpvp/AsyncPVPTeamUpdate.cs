/*
 * Declares the authenticated POST exchange that sets the caller's async PVP party together with a
 * team deck update in the same request. The response returns the result code, with
 * FailureTeamInvalid among the codes, plus the item transaction output and the team deck update
 * response.
 */
using online.common;
using online.common.services;
using online.common.services.itemtx;
using blackcomb.common.services.teamdecks;
using blackcomb.common.services.players;
using blackcomb.common.services.match;

namespace blackcomb.common.services.asyncpvp
{
    [RhAuthenticated]
    [RhRoute ("/asyncPVPTeamUpdate", "POST")]
    public class AsyncPVPTeamUpdateRequest
    {
        public BlackcombPartyDTO party { get; set; }
        public BlackcombUpdateTeamDecksRequest teamDeckReq { get; set; }
    }

    public class AsyncPVPTeamUpdateResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string FailureTeamInvalid = "Failure_Team_Invalid";
            public const string PlayerBanned = "Player_Bannded";
        }

        public string result { get; set; }
        public ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
        public BlackcombUpdateTeamDecksReponse teamDeckResp { get; set; }
    }
}
