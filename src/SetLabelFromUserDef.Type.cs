public partial class SetLabelFromUserDef
{
	// What of the user def the label shows.
	public enum Type
	{
		Name,
		Level,
		Cup,
		Rank,
	}

	public Type type;
}
