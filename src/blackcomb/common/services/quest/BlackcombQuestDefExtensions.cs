namespace blackcomb.common.services.quest
{
	/// <summary>
	/// BlackcombQuestValidator's quest kind checks, called on the quest.
	/// </summary>
	public static class BlackcombQuestDefExtensions
	{
		public static bool IsSecretLocation(this IBlackcombQuestDef questDef)
		{
			return BlackcombQuestValidator.IsSecretLocation(questDef);
		}

		public static bool IsEventWorld(this IBlackcombQuestDef questDef)
		{
			return BlackcombQuestValidator.IsEventWorld(questDef);
		}
	}
}
