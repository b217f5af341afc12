/// <summary>
/// The localisation keys of the sort buttons' names.
/// </summary>
public static class ItemButton
{
    public const string AGENT_STRING_ID = "UIText_AgentCategory";
    public const string CLASS_STRING_ID = "UIText_ClassCategory";
    public const string COST_STRING_ID = "UIText_CostCategory";
    public const string PROGRESS_STRING_ID = "UIText_ProgressCategory";
}
