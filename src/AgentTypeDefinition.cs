using Lornetro;

public static class AgentTypeDefinition
{
    // The agent type of a player's swappable (eddie) characters.
    public const SimAgentTypes PlayerEddieType = SimAgentTypes.Primary;
}
