namespace blackcomb.common.services.quest
{
	/// <summary>
	/// Quest eventType values that need a name in client code.
	/// </summary>
	public static class EVENT_TYPES
	{
		public const int SECRET_LOCATION_REDIRECT = (int)BlackcombQuestDefEventType.REDIRECT_QUEST;
	}
}
