/// <summary>
/// Numbers as the screens show them: digits grouped by thousands.
/// </summary>
public static class StringFormatter
{
	public static string Format(long value)
	{
		return value.ToString("N0");
	}
}
