using System.Collections.Generic;
using Lornetro;
using blackcomb.common.services.loot;

// Class: UILootHelpers
//
// Loot made ready for the screens that show it: several evaluator outputs joined into one,
// sorted for presentation, or the items a loot table can give.
//
public static class UILootHelpers
{
	// Joins the outputs into one: the currencies and experience summed, and the items of the
	// same type and reference in one stack.
	public static LootTableEvaluatorOutput FormatLoot(List<LootTableEvaluatorOutput> lootOutputs)
	{
		LootTableEvaluatorOutput formatted = new LootTableEvaluatorOutput();
		if (lootOutputs == null)
		{
			return formatted;
		}

		for (int i = 0; i < lootOutputs.Count; i++)
		{
			LootTableEvaluatorOutput output = lootOutputs[i];
			if (output == null)
			{
				continue;
			}
			if (i == 0)
			{
				formatted.Result = output.Result;
				formatted.ErrorString = output.ErrorString;
			}

			AddQuantity(formatted.XP, output.XP);
			AddQuantity(formatted.PlayerXP, output.PlayerXP);
			AddQuantity(formatted.Gold, output.Gold);
			AddQuantity(formatted.Premium, output.Premium);
			AddQuantity(formatted.Stamina, output.Stamina);
			AddQuantity(formatted.Social, output.Social);
			AddQuantity(formatted.APVPCoin, output.APVPCoin);
			AddQuantity(formatted.APVPTicket, output.APVPTicket);

			if (output.Items == null)
			{
				continue;
			}
			foreach (LootTableEvaluatorOutput.Item item in output.Items)
			{
				LootTableEvaluatorOutput.Item stack = formatted.Items.Find(x => x.Type == item.Type && x.ReferenceID == item.ReferenceID);
				if (stack == null)
				{
					stack = new LootTableEvaluatorOutput.Item { Type = item.Type, ReferenceID = item.ReferenceID };
					formatted.Items.Add(stack);
				}
				AddQuantity(stack, item);
			}
		}
		return formatted;
	}

	// Orders the items from the highest star level down and, within a star level, from the
	// highest loot value down (items without a definition come last).
	public static LootTableEvaluatorOutput SortByStarLevelThenByLootValue(LootTableEvaluatorOutput lootOutput, SimDataManager dataManager)
	{
		if (lootOutput == null || lootOutput.Items == null)
		{
			return lootOutput;
		}

		Dictionary<LootTableEvaluatorOutput.Item, SimItemDefinition> definitions = new Dictionary<LootTableEvaluatorOutput.Item, SimItemDefinition>();
		foreach (LootTableEvaluatorOutput.Item item in lootOutput.Items)
		{
			definitions[item] = dataManager != null ? dataManager.GetDatabaseSimItemDefinition((int)item.ReferenceID, 1) : null;
		}

		List<LootTableEvaluatorOutput.Item> sorted = new List<LootTableEvaluatorOutput.Item>(lootOutput.Items);
		sorted.Sort((x, y) =>
		{
			SimItemDefinition a = definitions[x];
			SimItemDefinition b = definitions[y];
			int starA = a != null ? a.starLevel : -1;
			int starB = b != null ? b.starLevel : -1;
			if (starA != starB)
			{
				return starB.CompareTo(starA);
			}
			int valueA = a != null ? a.lootValue : -1;
			int valueB = b != null ? b.lootValue : -1;
			return valueB.CompareTo(valueA);
		});
		lootOutput.Items = sorted;
		return lootOutput;
	}

	// Adds a view model for every item the table (and the tables it leads to) can give, once each;
	// actualOutcome keeps the item def ids already added.
	public static void GetItemViewModelsForLootTable(List<ItemViewModel> lootModels, List<long> actualOutcome, SimLootGraphNodeDefinition lootTable, int dataVersion)
	{
		GetItemViewModelsForLootTable(lootModels, actualOutcome, lootTable, dataVersion, new HashSet<SimLootGraphNodeDefinition>());
	}

	private static void GetItemViewModelsForLootTable(List<ItemViewModel> lootModels, List<long> actualOutcome, SimLootGraphNodeDefinition lootTable, int dataVersion, HashSet<SimLootGraphNodeDefinition> visited)
	{
		if (lootTable == null || !visited.Add(lootTable))
		{
			return;
		}

		foreach (SimLootGraphEdgeDefinition edge in lootTable.GetEdges(dataVersion))
		{
			SimLootGraphNodeDefinition subTable = edge.Item as SimLootGraphNodeDefinition;
			if (subTable != null)
			{
				GetItemViewModelsForLootTable(lootModels, actualOutcome, subTable, dataVersion, visited);
				continue;
			}

			SimItemDefinition itemDefinition = edge.Item as SimItemDefinition;
			if (itemDefinition == null || actualOutcome.Contains(itemDefinition.id))
			{
				continue;
			}
			actualOutcome.Add(itemDefinition.id);
			lootModels.Add(new ItemViewModel(itemDefinition, edge.LootType, edge.QuantityOverride > 0 ? edge.QuantityOverride : -1));
		}
	}

	private static void AddQuantity(LootTableEvaluatorOutput.Item total, LootTableEvaluatorOutput.Item part)
	{
		if (total == null || part == null)
		{
			return;
		}
		total.DefaultQuantity += part.DefaultQuantity;
		total.AlternativeQuantity += part.AlternativeQuantity;
		if (total.ReferenceID == 0)
		{
			total.ReferenceID = part.ReferenceID;
		}
	}
}
