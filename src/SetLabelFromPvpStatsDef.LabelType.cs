public partial class SetLabelFromPvpStatsDef
{
	// What of the PvP stats the label shows.
	public enum LabelType
	{
		Points,
		Tier,
		Rank,
		AtkWLRatio,
		DefWLRatio,
	}

	public LabelType labelType;
	public PvpStatsDefinition.PvpStatsViewModel.Type categoryType;		// which week's stats
}
