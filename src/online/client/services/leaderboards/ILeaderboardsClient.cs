/*
 * Declares leaderboard queries by map: for one user, for all entries, and near the caller, each
 * returning a typed service request. CacheRowByID stores rows under a sub-category id.
 */
using online.client.bootstrap;
using online.common.services.leaderboards;

namespace online.client.services.leaderboards
{
    public interface ILeaderboardsClient
    {
        IServiceRequest<UserLeaderboardsResponse> GetUserLeaderboardsByMaps(string userId, string[] maps, string[] reportMetaKeys = null);

        /// <summary>
        /// Here startRank and limit default to 0, while the two map-specific queries default limit
        /// to 200 and order their parameters differently.
        /// </summary>
        IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsByMap(string map, string matchType, string[] userIds = null, LeaderboardStatEntryView view = null, string[] reportMetaKeys = null, int startRank = 0, int limit = 0);

        IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsForMap(string matchtypeID, string mapName, LeaderboardStatEntryView view = null, int startRank = 0, int limit = 200, string[] reportMetaKeys = null);

        IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsNearMeForMap(string leaderbaordDefId, string mapName, int limit = 200, LeaderboardStatEntryView view = null);

        void CacheRowByID(int subCategoryId, LeaderboardEntryDTO[] rows);
    }
}
