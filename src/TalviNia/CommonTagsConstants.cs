namespace TalviNia
{
	/// <summary>
	/// Tokens of localised strings that values replace.
	/// </summary>
	public static class CommonTagsConstants
	{
		public const string LIMITINCREASE = "LIMITINCREASE";
	}
}
