namespace Lornetro
{
	// A named value the AI behaviour trees read (AIGlobalVars).
	public class SimAIVariableDefinition : SimTunableObject
	{
		public string value;

		public SimAIVariableDefinition() : base(SimDataTypes.AIVariable)
		{
		}
	}
}
