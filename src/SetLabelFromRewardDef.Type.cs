public partial class SetLabelFromRewardDef
{
	// What of the reward def the label shows.
	public enum Type
	{
		Name,
		Rank,
		Cup,
	}

	public Type type;
}
