namespace Lornetro
{
	/// <summary>
	/// Ids of the player rank growth curves the team selection reads.
	/// </summary>
	public enum PlayerRankEnum
	{
		MaxPartyCost = PlayerRankDataIndexes.Cost,
	}
}
