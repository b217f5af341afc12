namespace blackcomb.common.services.quest
{
	/// <summary>
	/// Values of IBlackcombQuestDef.EventType as the quest data holds them.
	/// </summary>
	public enum BlackcombQuestDefEventType
	{
		REGULAR = 0,
		EVENT = 1,
		SECRET_LOCATION = 2,
		REGULAR_DUNGEON = 3,
		REDIRECT_QUEST = 4,
		STORY = 5,
		EXPIRED = 6,
	}
}
