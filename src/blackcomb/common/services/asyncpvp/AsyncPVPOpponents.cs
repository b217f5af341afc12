/*
 * Declares the authenticated POST exchange that lists opponents to attack, with an option to force
 * a refresh. The response carries the defenders as AsyncPVPDefenderDTO entries, the streak count,
 * active modifiers, two item transaction outputs, and remainingSeconds and
 * remainingTimeForAutoRefresh as doubles; NotEnoughPremium is among its codes.
 */
using System.Collections.Generic;

using online.common;
using online.common.services;
using online.common.services.itemtx;
using blackcomb.common.services.players;

namespace blackcomb.common.services.asyncpvp
{
    [RhAuthenticated]
    [RhRoute ("/asyncPVPOpponents", "POST")]
    public class AsyncPVPOpponentsRequest
    {
        public bool forceRefresh { get; set; }
        public int totalDefeats { get; set; }
    }

    public class AsyncPVPOpponentsResponse
    {
        public static class Result
        {
            public const string Success = "Success";
            public const string NotEnoughPremium = "Not_Enough_Premium";
            public const string PlayerBanned = "Player_Bannded";
            public const string NoAPVPStateFound = "No_APVPState_Found";
        }

        public string result { get; set; }
        public ItemTxResponse.TxOutputDTO rewardItemTxOutput { get; set; }
        public ItemTxResponse.TxOutputDTO refreshItemTxOutput { get; set; }

        public List<AsyncPVPDefenderDTO> opponents { get; set; }
        public int streakCount { get; set; }
        public int[] activeModifiers { get; set; }
        public double remainingSeconds { get; set; }
        public double remainingTimeForAutoRefresh { get; set; }
    }
}
