/// <summary>
/// One leaderboard sub-category of the game's master data.
/// </summary>
public class LeaderboardSubCategoryMasterStaticData
{
	public int LeaderboardSubCategoryId;
	public LeaderboardCategoryId CategoryId;
	public bool IsRankedRun;
}
