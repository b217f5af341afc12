namespace blackcomb.common.versioning
{
	/// <summary>
	/// Data version keys of the battle data.
	/// </summary>
	public static class DataType
	{
		public const string KILL_LOOT_TABLES = DataVersionKeys.KillLootVersion;
	}
}
