/*
 * Response to the match-start request, carrying a result code plus the updated player, item
 * transaction output, quest progress, challenge, PvP reward and team deck data.
 */
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.challenges;
using blackcomb.common.services.players;
using blackcomb.common.services.quest;
using blackcomb.common.services.teamdecks;
using online.common;
using online.common.services;
using online.common.services.itemtx;

namespace blackcomb.common.services.match
{
    /// <summary>
    /// Start quest service result
    /// </summary>
    public class BlackcombMatchStartResponse
    {
		/// <summary>
		/// The possible values of result, kept as string constants rather than an enum, so callers
		/// compare against these strings.
		/// </summary>
		public static class Result {
			public const string SUCCESS = "SUCCESS";
			public const string FAILURE_ITEM_TX_FAIL = "FAILURE_ITEM_TX_FAIL";
			public const string FAILURE_QUEST_NOT_FOUND = "FAILURE_QUEST_NOT_FOUND";
			public const string FAILURE_VERIFY_PARTY = "FAILURE_VERIFY_PARTY";
			public const string FAILURE_START_QUEST = "FAILURE_START_QUEST";
		}

		/// <summary>
		/// Holds one of the Result constants.
		/// </summary>
		public string result { get; set; }
        public ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
        public BlackcombMatchStartDto matchDto { get; set; }
		public BlackcombPlayerDTO player { get; set; }
		public BlackcombQuestUpdateOutput questProgressOutput { get; set; }

		public int[] activeModifiers { get; set; }

		public UserInfo[] updatedUserInfo { get; set; }
		public FetchChallengeResponse challengeResponse { get; set; }

		public AsyncPVPPeriodRewardResponse pvpRewardResp { get; set; }

		public BlackcombUpdateTeamDecksReponse teamDeckResp{ get; set; }
    }
}
