/*
 * Holds the reply for the start call as one property per subsystem, each typed as that subsystem's
 * own response or DTO. The client therefore receives player, sacrifice, reward, purchase, gifting,
 * quest, event schedule, relation, invitation, challenge, asynchronous PvP, leaderboard and team
 * deck data in a single object. Several members mirror request fields: dataVersions has the same
 * type as the request's version map, and finishedMatches holds match-end responses beside the
 * request's list of unfinished match-end requests. The class holds data only, with every property
 * a plain settable value.
 */
namespace blackcomb.common.services {
    using blackcomb.common.services.eventRewards;
    using blackcomb.common.services.inventory;
    using blackcomb.common.services.match;
    using blackcomb.common.services.players;
    using blackcomb.common.services.teamdecks;
    using global::common.blackcomb_common_services.src.BlackcombEventChallenge;
    using offerPacks;
    using online.common.services.bulkgift;
    using online.common.services.dailyrewards;
    using online.common.services.eventschedule;
    using online.common.services.gifting;
    using online.common.services.iap;
    using online.common.services.invitation;
    using online.common.services.itemtx;
    using online.common.services.relation;
    using System.Collections.Generic;
    using blackcomb.common.services.challenges;
    using blackcomb.common.services.asyncpvp;
    using blackcomb.common.services.quest;

    public class BlackcombStartResponse 
    {
        public BlackcombStartResponse() { }

        public BlackcombPlayerDTO player { get; set; }

        public BlackcombSacrificeDTO sacrificeData { get; set; }

        public StartDailyRewardsResponse startDailyRewardsResponse { get; set; }

        public StartItemTxSystemResponse startItemTxResponse { get; set; }

        public StartIapSystemResponse startIapSystemResponse { get; set; }

        public StartGiftingSystemResponse startGiftingSystemResponse { get; set; }

        public CollectBulkGiftsResponse bulkGifts { get; set; }

        public StartBlackcombQuestClientResponse startQuestSystemResponse { get; set; }

        public GetEventSchedulesResponse eventScheduleGetResponse { get; set; }

        public RelationGetAllResponse relationGetResponse { get; set; }

        public InvitationGetResponse invitationGetResponse { get; set; }

        /// <summary>
        /// Typed as an item transaction output, the same type CollectNewPlayerRewardResponse uses
        /// for its reward.
        /// </summary>
        public ItemTxResponse.TxOutputDTO recoveryResult { get; set; }

        public List<SocialPointsDto> socialPointsReward { get; set; }

        public FetchChallengeResponse challengeResponse { get; set; }

        public AsyncPVPPeriodRewardResponse asyncPVPPeriodRewardResponse { get; set; }

        public List<BlackcombMatchEndResponse> finishedMatches { get; set; }
        public AsyncPVPNewHistoryCountResponse asyncPvpNewHistoryCount { get; set; }

        public BlackcombGetTeamDecksResponse teamDecksResponse { get; set; }

        /// <summary>
        /// 09_23_17: Apple and Google requested that we not host  images in the app bundle,
        /// but download them once we are approved.
        /// </summary>
        public OfferPackDataResponse offerPackDataResponse { get; set; }

        public BlackcombUserDataDTO userData { get; set; }

        public Dictionary<string, int> dataVersions { get; set; }

        public online.common.services.location.Location location { get; set; }

        public PurchaseItemTxDTO[] iaps { get; set; }

        public List<LeaderboardRealtimeItemData> leaderboardData { get; set; }

        /// <summary>
        /// Maps strings to strings, unlike dataVersions, which maps names to integers.
        /// </summary>
        public Dictionary<string, string> dataSyncResult { get; set; }
    }
}
