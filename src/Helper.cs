// Strings the special offers compare player meta values with.
public static class Helper
{
	public const string STRING_EMPTY = "";
	public const string STRING_ONE = "1";
}
