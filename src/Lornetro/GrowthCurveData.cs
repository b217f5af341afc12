namespace Lornetro
{
	/// <summary>
	/// Ids of the player rank growth curves (as PlayerRankDataIndexes).
	/// </summary>
	public enum GrowthCurveData
	{
		PlayerXP = 0,
		PartyCost = 1,
		PlayerStamina = 2,
		PlayerFriendLimit = 3,
	}
}
