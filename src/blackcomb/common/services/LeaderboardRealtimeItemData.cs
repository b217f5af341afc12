using online.common.services.leaderboards;

namespace blackcomb.common.services
{
    /// <summary>
    /// The rows of one leaderboard sub-category that the start response carries.
    /// </summary>
    public class LeaderboardRealtimeItemData
    {
        public int subCategoryId { get; set; }
        public bool rankedRun { get; set; }
        public string metricDate { get; set; }
        public LeaderboardEntryDTO[] rows { get; set; }

        public LeaderboardEntryDTO[] GetRowData()
        {
            return rows ?? new LeaderboardEntryDTO[0];
        }
    }
}
