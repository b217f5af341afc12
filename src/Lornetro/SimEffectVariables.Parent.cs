namespace Lornetro
{
	public partial class SimEffectVariables
	{
		// What the action that applied the effect was: its category, time period and interaction result.
		public SimActionCategory parentActionCategory;
		public SimTimePeriods parentTimePeriod = SimTimePeriods.Present;
		public InteractionResultType hitQualityResult = InteractionResultType.INVALID;
	}
}
