using blackcomb.common.services.teamdecks;

namespace blackcomb.common.services.quest
{
	/// <summary>
	/// Team deck context of the campaign quests.
	/// </summary>
	public static class CampaignContext
	{
		public const string Id = BlackcombGameplayMode.CAMPAIGN;
	}
}
