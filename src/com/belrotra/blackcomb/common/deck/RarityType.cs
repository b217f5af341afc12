namespace com.belrotra.blackcomb.common.deck
{
	/// <summary>
	/// Rarity as a star level; the int value is the number of stars.
	/// </summary>
	public enum RarityType
	{
		One = 1,
		Two = 2,
		Three = 3,
		Four = 4,
		Five = 5,
	}
}
