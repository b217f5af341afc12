/*
 * Agent type names over SimAgentTypes; Eddie and EDDIE hold the same value.
 */
using Lornetro;

public static class AgentTypes
{
    public const SimAgentTypes Eddie = SimAgentTypes.Eddie;
    public const SimAgentTypes EDDIE = SimAgentTypes.Eddie;
    public const SimAgentTypes Assassin = SimAgentTypes.Assassin;
    public const SimAgentTypes Conjuror = SimAgentTypes.Conjuror;
}
