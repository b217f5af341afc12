/*
 * Pairs a loot evaluation result with a description string, and names two owner labels.
 */
using blackcomb.common.services.loot;

public class TaggedLootOutput
{
	public LootTableEvaluatorOutput lootOutput { get; set; }
	public string descLoc { get; set; }
}

public class LootScreenOwner
{
	public const string BATTLE = "Battle";
	public const string OTHER = "Other Screen";
}
