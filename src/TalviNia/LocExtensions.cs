namespace TalviNia
{
	// Class: LocExtensions
	//
	// "text".Loc() localises a string written in code: "[STRGIB=key]" is the
	// string of key, "[PIG]text" is text not yet localised (shown as it is),
	// and anything else is looked up as a key (an unknown key comes back as itself).
	//
	public static class LocExtensions
	{
		private const string KEY_PREFIX = "[STRGIB=";
		private const string UNLOCALISED_PREFIX = "[PIG]";

		public static string Loc(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			if (text.StartsWith(UNLOCALISED_PREFIX))
			{
				return text.Substring(UNLOCALISED_PREFIX.Length);
			}
			if (text.StartsWith(KEY_PREFIX) && text.EndsWith("]"))
			{
				return LocManager.Instance.GetLocString(text.Substring(KEY_PREFIX.Length, text.Length - KEY_PREFIX.Length - 1));
			}
			return LocManager.Instance.GetLocString(text);
		}
	}
}
