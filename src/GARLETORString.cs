/// <summary>
/// Shared strings.
/// </summary>
public static class GARLETORString
{
	public const string EMPTY = "";
}
