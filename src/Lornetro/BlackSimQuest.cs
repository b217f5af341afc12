namespace Lornetro
{
	public static class BlackSimQuest
	{
		// Quest event types, by the numbers of BlackcombQuestDefEventType: an encounter is a story quest.
		public enum Type
		{
			Encounter = 5,
		}
	}
}
