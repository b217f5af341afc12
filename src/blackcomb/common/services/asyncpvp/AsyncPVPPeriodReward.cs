/*
 * Declares the authenticated POST exchange for the async PVP period reward, whose request has no
 * fields. The response gives the result code, the reward tier id, the item transaction output, the
 * period end as a tick count, the player's stats and challenge state. The same response type is
 * embedded in the player data and match end responses.
 */
using online.common;
using online.common.services;
using online.common.services.itemtx;
using online.common.services.dailyrewards;
using blackcomb.common.services.players;
using blackcomb.common.services.challenges;

namespace blackcomb.common.services.asyncpvp
{
    [RhAuthenticated]
    [RhRoute ("/asyncPVPPeriodReward", "POST")]
    public class AsyncPVPPeriodRewardRequest
    {
    }

    public class AsyncPVPPeriodRewardResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string PlayerBanned = "Player_Bannded";
            public const string Fail_NoBlackcombPlayer = "No_BlackcombPlayer";
            public const string Fail_NoAPvpUserState = "No_APvpUserState";
        }

        public string result { get; set; }
        public int rewardTierId { get; set; }
        public ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
        public long periodEndDateInTicks { get; set; }
        public AsyncPVPStats playerStats { get; set; }
        public FetchChallengeResponse challengeResponse { get; set; }
    }
}
