namespace blackcomb.common.services.quest
{
	/// <summary>
	/// The kind of a quest definition, as BlackcombQuestValidator tells it, asked of the definition itself.
	/// </summary>
	public static class BlackcombQuestDefExtensions
	{
		public static bool IsEventWorld(this IBlackcombQuestDef questDef)
		{
			return BlackcombQuestValidator.IsEventWorld(questDef);
		}

		public static bool IsRegularDungeon(this IBlackcombQuestDef questDef)
		{
			return BlackcombQuestValidator.IsRegularDungeon(questDef);
		}

		public static bool IsSecretLocation(this IBlackcombQuestDef questDef)
		{
			return BlackcombQuestValidator.IsSecretLocation(questDef);
		}

		public static BlackcombQuestType GetQuestType(this IBlackcombQuestDef questDef)
		{
			return BlackcombQuestValidator.GetQuestType(questDef);
		}
	}
}
