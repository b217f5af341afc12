/*
 * Edges are built by SimLootGraphNodeDefinition.GetEdges, which fills Item from the data type that
 * DataTypeForLoot chooses.
 */
namespace Lornetro
{
	// One outgoing edge of a loot table node: what it awards, how likely, and how many.
	public class SimLootGraphEdgeDefinition
	{
		public SimLootType LootType;
		public int TypeReferenceID;
		public int Weight;
		public int QuantityOverride;
		public int Version;
		public SimDataTypes DataType;
		public SimTunableObject Item;

		public long ItemDefId
		{
			get { return TypeReferenceID; }
		}

		/// <summary>
		/// Maps loot types that have their own tables to that data type. Every other type, such as
		/// Gold, XP or NullItem, falls to ResourceType, for which ResolveItem leaves Item null.
		/// </summary>
		public static SimDataTypes DataTypeForLoot(SimLootType lootType)
		{
			switch (lootType)
			{
				case SimLootType.LootTable:
					return SimDataTypes.LootTable;
				case SimLootType.Character:
					return SimDataTypes.CharacterType;
				case SimLootType.Talisman:
					return SimDataTypes.Talisman;
				case SimLootType.Rune:
					return SimDataTypes.Runes;
				case SimLootType.Soul:
					return SimDataTypes.Souls;
				case SimLootType.Echo:
					return SimDataTypes.Echoes;
				case SimLootType.Key:
					return SimDataTypes.Keys;
				case SimLootType.Fragment:
					return SimDataTypes.Fragments;
				case SimLootType.Modifier:
					return SimDataTypes.Modifier;
				default:
					return SimDataTypes.ResourceType;
			}
		}
	}
}
