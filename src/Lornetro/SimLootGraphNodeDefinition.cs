/*
 * Edges are built lazily for each data version and cached in edgesByVersion, so each version's
 * list is built once and the same list object is returned on later calls. GetTotalWeightForVersion
 * sums weights over that cached list. AvailableVersions asks the data manager, version by version,
 * whether this table's id is present.
 */
using System;
using System.Collections.Generic;
using common.x.tinyjson;

namespace Lornetro
{
	/// <summary>
	/// A loot table: an operator over edges. The data gives the edges as parallel lists (loot type,
	/// referenced id, weight, quantity override); GetEdges resolves them against one data version.
	/// </summary>
	[Serializable]
	public class SimLootGraphNodeDefinition : SimTunableObject
	{
		public SimLootTableOperator Operator;
		public SimLootType[] lootTypes = new SimLootType[0];
		public int[] typeReferenceIds = new int[0];
		public int[] weights = new int[0];
		public int[] quantityOverrides = new int[0];

		/// <summary>
		/// Keyed by data version and filled only by GetEdges. Once a version is built, later
		/// changes to the parallel arrays do not reach that version's cached edges.
		/// </summary>
		[Exclude]
		private readonly Dictionary<int, List<SimLootGraphEdgeDefinition>> edgesByVersion = new Dictionary<int, List<SimLootGraphEdgeDefinition>>();

		public SimLootGraphNodeDefinition() : base(SimDataTypes.LootTable)
		{
		}

		// The data versions whose loot tables hold this one.
		public IEnumerable<int> AvailableVersions
		{
			get
			{
				List<int> versions = new List<int>();
				if (DataManager == null)
				{
					return versions;
				}
				foreach (int version in DataManager.GetDataVersions(dataType))
				{
					Dictionary<int, SimTunableObject> tables = DataManager.GetAllTunableObjectsOfType(dataType, version);
					if (tables != null && tables.ContainsKey(id))
					{
						versions.Add(version);
					}
				}
				return versions;
			}
		}

		public IList<SimLootGraphEdgeDefinition> GetEdges(int version)
		{
			List<SimLootGraphEdgeDefinition> edges;
			if (edgesByVersion.TryGetValue(version, out edges))
			{
				return edges;
			}
			// lootTypes sets the number of edges, and shorter parallel arrays give 0 for missing
			// entries. For example, three loot types with two weights give the third edge weight
			// 0.
			edges = new List<SimLootGraphEdgeDefinition>(lootTypes.Length);
			for (int i = 0; i < lootTypes.Length; i++)
			{
				SimLootGraphEdgeDefinition edge = new SimLootGraphEdgeDefinition();
				edge.LootType = lootTypes[i];
				edge.TypeReferenceID = i < typeReferenceIds.Length ? typeReferenceIds[i] : 0;
				edge.Weight = i < weights.Length ? weights[i] : 0;
				edge.QuantityOverride = i < quantityOverrides.Length ? quantityOverrides[i] : 0;
				edge.Version = version;
				edge.DataType = SimLootGraphEdgeDefinition.DataTypeForLoot(edge.LootType);
				edge.Item = ResolveItem(edge, version);
				edges.Add(edge);
			}
			edgesByVersion[version] = edges;
			return edges;
		}

		public int GetTotalWeightForVersion(int version)
		{
			int total = 0;
			IList<SimLootGraphEdgeDefinition> edges = GetEdges(version);
			for (int i = 0; i < edges.Count; i++)
			{
				total += edges[i].Weight;
			}
			return total;
		}

		private SimTunableObject ResolveItem(SimLootGraphEdgeDefinition edge, int version)
		{
			if (DataManager == null || edge.DataType == SimDataTypes.ResourceType)
			{
				return null;
			}
			// Character loot carries the CharacterType data type, but its object is looked up
			// among Characters of the same version.
			SimDataTypes dataType = edge.DataType == SimDataTypes.CharacterType ? SimDataTypes.Characters : edge.DataType;
			Dictionary<int, SimTunableObject> objects = DataManager.GetAllTunableObjectsOfType(dataType, version);
			SimTunableObject item;
			// A missing table or a missing id leaves Item null rather than throwing.
			if (objects == null || !objects.TryGetValue(edge.TypeReferenceID, out item))
			{
				return null;
			}
			return item;
		}
	}
}
