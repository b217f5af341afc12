using Lornetro;

// Class: LootType
//
// Loot kinds the reward list shows with their description.
//
public static class LootType
{
	// Talismans carry an ability, which their description tells.
	public const SimLootType Ability = SimLootType.Talisman;
}
