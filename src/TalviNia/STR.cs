namespace TalviNia
{
	/// <summary>
	/// Localisation keys of the power-up panel (each key is its own value), the token of the gem count in
	/// BUY_MORE_COSTS, and X3, the format of a counter ("x" and the count).
	/// </summary>
	public static class STR
	{
		public const string UI_POWERUP_ESOA_HEADER = "UI_POWERUP_ESOA_HEADER";
		public const string UI_POWERUP_ESOA_TEXT = "UI_POWERUP_ESOA_TEXT";
		public const string UI_POWERUP_ESOA_CONFIRM = "UI_POWERUP_ESOA_CONFIRM";
		public const string NOT_ENOUGH_GEMS = "NOT_ENOUGH_GEMS";
		public const string BUY_MORE_COSTS = "BUY_MORE_COSTS";
		public const string PURCHASE = "PURCHASE";
		public const string CLOSE_POPUP = "CLOSE_POPUP";
		public const string GEM = "GEM";
		public const string X3 = "x{0}";
	}
}
