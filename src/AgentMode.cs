using Lornetro;

/// <summary>
/// The kinds of agents by what the inventory lets them do: the allies (BurtonSnb) wear costumes.
/// </summary>
public static class AgentMode
{
	public const SimAgentTypes BurtonSnb = SimAgentTypes.Ally;
}
