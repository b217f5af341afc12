namespace Content.Ui.Icon
{
	/// <summary>
	/// Sprite names of the quest list icons.
	/// </summary>
	public static class MenuSites
	{
		public const string SkullKey = "SkullKey";
		public const string Dashboard = "Dashboard";
	}
}
