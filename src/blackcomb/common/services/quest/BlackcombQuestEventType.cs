namespace blackcomb.common.services.quest
{
	/// <summary>
	/// IBlackcombQuestDef.EventType values of the quests that belong to a campaign.
	/// </summary>
	public static class BlackcombQuestEventType
	{
		public const int STORY_CAMPAIGN = (int)BlackcombQuestDefEventType.REGULAR;
		public const int BONUS_CAMPAIGN = (int)BlackcombQuestDefEventType.STORY;
	}
}
