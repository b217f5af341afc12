namespace blackcomb.common.services.quest
{
	/// <summary>
	/// Loot values with a special meaning on quest definitions.
	/// </summary>
	public enum QuestLootValue
	{
		STORY = 0,
	}
}
