/// <summary>
/// Leaderboard categories; GlobalElo is zero, so an unset CategoryId means GlobalElo.
/// </summary>
public enum LeaderboardCategoryId
{
	GlobalElo,
}
