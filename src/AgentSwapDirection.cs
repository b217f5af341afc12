/// <summary>
/// Direction of an agent swap: next, previous, or NONE for none.
/// </summary>
public enum AgentSwapDirection
{
    NONE,
    NEXT,
    PREV,
}
