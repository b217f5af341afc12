namespace Lornetro
{
	public partial class SimPlayerChallenger
	{
		public FactionType faction;

		public ControlType controlType;

		// The modifier set of the scenario that applies to this side.
		public SimModifierTarget modTarget;

		// The time period the side's primary agents act in.
		public SimTimePeriods CurrentTimePeriod
		{
			get;
			private set;
		}
	}
}
