namespace Lornetro
{
	/// <summary>
	/// Ids of the player rank growth curves the team selection reads (as PlayerRankDataIndexes).
	/// </summary>
	public enum PlayerRankEnum
	{
		MaxPartyCost = 1,
	}
}
