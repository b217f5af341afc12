namespace blackcomb.common.services.teamdecks
{
	/// <summary>
	/// Team deck keys of the async PvP teams.
	/// </summary>
	public static class TeamDeckBehaviorTypes
	{
		public const string Offense = BlackcombGameplayMode.PVP_OFFENSE;
		public const string Defense = BlackcombGameplayMode.PVP_DEFENSE;
	}
}
