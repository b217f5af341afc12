namespace blackcomb.client.services.asyncpvp
{
	public static class GameplayMode
	{
		/// <summary>
		/// Gameplay mode of the team deck requests of async PvP (offense and defense).
		/// </summary>
		public const string ASYNCPVP = "asyncPvp";
	}
}
