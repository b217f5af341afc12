using System.Collections.Generic;

namespace Lornetro
{
	// The versions of one loot table, by version number.
	public class VersionedLootTable
	{
		public Dictionary<int, SimLootGraphNodeDefinition> LootTablesByVersion = new Dictionary<int, SimLootGraphNodeDefinition>();
	}
}
