/*
 * Base definition for items read from data: star level, loot values, gold ratio, icon, and the
 * names of the use and sell tables. The template constructor copies those seven fields from
 * another definition. Affinity, MaxLevel and EvolutionRecipe are virtual and return None, 1 and
 * null here. UseTable looks up the named loot table for one data version.
 */
using System;
using common.x.tinyjson;

namespace Lornetro
{
	[Serializable]
	public class SimItemDefinition : SimTunableObject
	{
		public int starLevel;
		public int lootValue;
		public int lootValueOverride;
		public float goldRatio = 1f;
		public string icon;
		public string useTable;
		public string sellTable;

		public SimItemDefinition(SimDataTypes type) : base(type)
		{
		}

		public SimItemDefinition(SimDataTypes type, SimItemDefinition template) : base(type, template)
		{
			starLevel = template.starLevel;
			lootValue = template.lootValue;
			lootValueOverride = template.lootValueOverride;
			goldRatio = template.goldRatio;
			icon = template.icon;
			useTable = template.useTable;
			sellTable = template.sellTable;
		}

		[Exclude]
		public virtual SimItemAffinityTypes Affinity
		{
			get { return SimItemAffinityTypes.None; }
		}

		[Exclude]
		public virtual int MaxLevel
		{
			get { return 1; }
		}

		[Exclude]
		public virtual SimRecipeDefinition EvolutionRecipe
		{
			get { return null; }
		}

		// The loot table opened when the item is used, in the version asked for.
		public SimLootGraphNodeDefinition UseTable(int version)
		{
			// Returns null when there is no table name or no data manager, so no lookup is
			// attempted.
			if (string.IsNullOrEmpty(useTable) || DataManager == null)
			{
				return null;
			}
			return DataManager.GetLootTable(useTable, version);
		}
	}
}
