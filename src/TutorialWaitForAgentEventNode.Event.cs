public partial class TutorialWaitForAgentEventNode
{
    /// <summary>
    /// The agent event being awaited, action invokes by default.
    /// </summary>
    public enum EventType
    {
        ActionInvoke,
        EffectInvoke
    }

    /// <summary>
    /// Matches the agent by its own id (the default) or by its def id.
    /// </summary>
    public enum Target
    {
        UseAgentId,
        UseAgentDefId
    }

    public EventType eventType = EventType.ActionInvoke;
    public Target target = Target.UseAgentId;
}
