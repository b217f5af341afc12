/*
 * String identifiers for three progress modes: overtime, replace and replaceLower.
 */
namespace blackcomb.common.services.challenges
{
	public static class ProgressTypes
	{
		public const string OVERTIME = "overtime";
		public const string REPLACE = "replace";
		public const string REPLACE_LOWER = "replaceLower";
	}
}
