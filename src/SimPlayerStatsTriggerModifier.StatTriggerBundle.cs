/*
 * Gives each stat trigger bundle its operator rule function.
 */
using Lornetro;

public partial class SimPlayerStatsTriggerModifier
{
	public partial class StatTriggerBundle
	{
		public SimRuleFunction statTriggerOperator;
	}
}
