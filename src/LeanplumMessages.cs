// Leanplum variable names and the messages logged about their values.
public static class LeanplumMessages
{
	public const string StarterPackTiggerQuest = "offerPack.starterPack.questId";
	public const string TriggerQuestNonInt = "Could not parse the starter pack trigger quest id: {0}";
}
