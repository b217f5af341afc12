public partial class SetSpriteFromRewardDef
{
	// Which sprite of the reward def is shown.
	public enum Type
	{
		DivisionBG,
		DivisionIcon,
		RomanNumber,
	}

	public Type type;
}
