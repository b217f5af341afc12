public partial class SetSpriteFromUserDef
{
	// Which sprite of the user def is shown.
	public enum Type
	{
		DivisionBG,
		Rank,
	}

	public Type type;
}
