/// <summary>
/// The metric slots of real-time leaderboard data.
/// </summary>
public static class RealTimeLeaderboardDataSource
{
	public const string NormalSlot = "normal";
}
