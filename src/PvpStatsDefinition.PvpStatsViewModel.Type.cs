public partial class PvpStatsDefinition
{
	public partial class PvpStatsViewModel
	{
		// In the order of PvpStatsDefinition.models.
		public enum Type
		{
			Current,
			LastWeek,
			BestWeek,
			BestCache,
		}

		public Type type;
	}
}
