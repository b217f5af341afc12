/// <summary>
/// Tokens of the server's localised strings that values replace.
/// </summary>
public static class QuestDefServerTagConstants
{
	public const string LIMIT_INCREASE = "LIMIT_INCREASE";
}
