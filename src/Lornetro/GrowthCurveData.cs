namespace Lornetro
{
	/// <summary>
	/// Ids of the player rank growth curves (as PlayerRankDataIndexes).
	/// </summary>
	public enum GrowthCurveData
	{
		PlayerXP = PlayerRankDataIndexes.XP,
		PartyCost = PlayerRankDataIndexes.Cost,
		PlayerStamina = PlayerRankDataIndexes.Stamina,
		PlayerFriendLimit = PlayerRankDataIndexes.Friends,
	}
}
