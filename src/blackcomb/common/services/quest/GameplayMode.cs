using blackcomb.common.services.teamdecks;

namespace blackcomb.common.services.quest
{
	/// <summary>
	/// Team deck context of the secret location (skull) quests.
	/// </summary>
	public static class GameplayMode
	{
		public const string Id = BlackcombGameplayMode.SKULL_QUESTS;
	}
}
