/*
 * Static helpers that price items in gold and turn sacrifices, power-ups, sales, gacha pulls,
 * vortex tiers and interval rewards into loot rolls. Each loot method builds a
 * LootTableEvaluatorInput with one Parameter per roll, tagging it with a table version fetched
 * from the IDataVersionProvider under a per-feature key, and hands it to
 * BlackcombLootEvaluator.Evaluate. CalculateLootValueSellItem is the shared per-item value source
 * for both gold pricing and sell or power-up loot. The sacrifice path needs GetSacrificeTier
 * first, because its tier feeds DoLootForSacrifice. DeserializeLootOutput turns string maps or
 * JSON back into LootOutput.Item records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.common.services.photon;
using online.common.services.itemtx;
using Lornetro;
using blackcomb.common.versioning;
using blackcomb.common.random;
using blackcomb.common.services.loot;

namespace blackcomb.common.services.inventory
{
	public static class BlackcombInventoryLootHelpers
	{
		/// <summary>
		/// Sums goldRatio × lootValue × GoldValue × quantity over every evolution ingredient,
		/// truncating each term to long. For example, goldRatio 0.5, lootValue 10 and quantity 2
		/// add 10 × GoldValue; a recipe with no ingredients costs 0.
		/// </summary>
		public static long CalculateItemEvolutionGoldCost(SimItemUpgradeableDefinition itemDef)
		{
			long goldCost = 0;
			foreach (var kv in itemDef.EvolutionRecipe.Ingredients)
			{
				var ingredientDef = kv.Key;
				goldCost += (long)(ingredientDef.goldRatio * (ingredientDef.lootValue * GlobalVars.GoldValue * kv.Value));
			}
			return goldCost;
		}

		/// <summary>
		/// Prices the sacrificed items in gold and rolls their loot tables in a single evaluation,
		/// keeping only the XP and player XP quantities from the result. Any other loot the tables
		/// produce is discarded here.
		/// </summary>
		public static void CalculatePowerUpGoldCostAndXPGain(ItemTxCommandPowerUp.ItemReference[] items, SimDataManager simDataManager,
			IRandomNumberProvider random, out long recipeGoldCost,
			out long xpGain, out long playerXpGain, SimItemAffinityTypes modelAffinity, IDataVersionProvider dataVersionProvider)
		{
			recipeGoldCost = 0;
			playerXpGain = xpGain = 0;

			var lootTableEvaluatorInput = new LootTableEvaluatorInput();

			// for each inventory item to be sacrificed, calculate the amount of loot it is worth and get the corresponding
			// loot from the assigned loot table
			for (int i = 0; i < items.Length; i++)
			{
				var referenceItem = items[i];

				var itemDef = simDataManager.GetDatabaseSimItemDefinition((int)referenceItem.ReferenceID);
				// Types other than characters and talismans stay on table version 1.
				int versionToUse = 1;
				switch (itemDef.dataType)
				{
					case SimDataTypes.Characters:
						versionToUse = dataVersionProvider.GetVersionForData("power_up_character");
						break;
					case SimDataTypes.Talisman:
						versionToUse = dataVersionProvider.GetVersionForData("power_up_talisman");
						break;
				}

				// calculate the loot value
				float lootValue = CalculateLootValueSellItem(simDataManager, itemDef, 1) * referenceItem.Quantity;

				// add to the recipe gold cost
				var goldForItem = (long)(itemDef.goldRatio * lootValue);
				// This is integer division, so any remainder below one GoldValue is dropped before
				// it reaches recipeGoldCost.
				var goldCost = goldForItem / GlobalVars.GoldValue;
				// The bonus is a percentage, and 100 means no change. For example, lootValue 200,
				// goldCost 5 and a bonus of 150 give a roll value of (int)(205 × 1.5) = 307.
				var affinityBonus = itemDef.Affinity == modelAffinity ? GlobalVars.AffinityXPBonus : 100;

				// add the loot evaluator parameter
				var lootTableEvaluatorParameter = new LootTableEvaluatorInput.Parameter();
				lootTableEvaluatorParameter.LootTable = itemDef.UseTable(versionToUse);
				lootTableEvaluatorParameter.Version = versionToUse;
				lootTableEvaluatorParameter.Value = (int)((lootValue + goldCost) * affinityBonus / 100f);
				lootTableEvaluatorInput.Parameters.Add(lootTableEvaluatorParameter);
				recipeGoldCost += goldCost;
			}

			var output = BlackcombLootEvaluator.Evaluate(lootTableEvaluatorInput, simDataManager, random);
			xpGain = output.XP.Quantity;
			playerXpGain = output.PlayerXP.Quantity;
		}

		/// <summary>
		/// Uses the same per-item pricing as CalculatePowerUpGoldCostAndXPGain but rolls no loot,
		/// so the two return the same gold total for the same items.
		/// </summary>
		public static long CalculatePowerupGoldCost(ItemTxCommandPowerUp.ItemReference[] items, SimDataManager simDataManager)
		{
			long recipeGoldCost = 0;

			for (int i = 0; i < items.Length; i++)
			{
				var referenceItem = items[i];
				var itemDef = simDataManager.GetDatabaseSimItemDefinition((int)referenceItem.ReferenceID);
				var goldForItem = (long)(itemDef.goldRatio * (CalculateLootValueSellItem(simDataManager, itemDef, 1) * referenceItem.Quantity));
				recipeGoldCost += goldForItem / GlobalVars.GoldValue;
			}
			return recipeGoldCost;
		}

		/// <summary>
		/// Prices a stack at its level-1 loot value, as the power-up path does; the product is
		/// truncated to int before the division by GoldValue.
		/// </summary>
		public static long CalculateGoldCost(SimDataManager simDataManager, long itemDefId, long itemQuantity = 1, int level = 1)
		{
			var itemDef = simDataManager.GetDatabaseSimItemDefinition((int)itemDefId);
			var goldForItem = (int)(itemDef.goldRatio * (CalculateLootValueSellItem(simDataManager, itemDef, 1) * itemQuantity));
			return goldForItem / GlobalVars.GoldValue;
		}

		/// <summary>
		/// Rolls the item's use table once at the version stored under "gacha". The parameter's
		/// Value is left at its default.
		/// </summary>
		public static LootTableEvaluatorOutput DoLootForGacha(SimDataManager simDataManager, long itemDefId, IRandomNumberProvider rng, long quantity, IDataVersionProvider dataVersionProvider)
		{
			var versionToUse = dataVersionProvider.GetVersionForData("gacha");
			var simItemDef = simDataManager.GetDatabaseSimItemDefinition((int)itemDefId);
			var lootTable = simDataManager.GetLootTable(simItemDef.useTable, versionToUse);

			var lootTableEvaluatorInput = new LootTableEvaluatorInput();
			var param = new LootTableEvaluatorInput.Parameter() { LootTable = lootTable, Version = versionToUse };
			lootTableEvaluatorInput.Parameters.Add(param);

			return BlackcombLootEvaluator.Evaluate(lootTableEvaluatorInput, simDataManager, rng);
		}

		/// <summary>
		/// Adds tierSuccesses × vortexLootRolls parameters, all drawn from the same tier table. A
		/// missing table only skips the add, so the evaluator may receive an empty input.
		/// </summary>
		public static LootTableEvaluatorOutput DoLootForVortexReward(SimDataManager dataManager, int tierSuccesses, SimVortexTierDefinition tierDef, IRandomNumberProvider random, IDataVersionProvider dataVersionProvider)
		{
			var lootTableEvaluatorInput = new LootTableEvaluatorInput();
			for(int k = 0; k < tierSuccesses; k++)
			{
				for(int i = 0; i < SacrificeVars.vortexLootRolls; i++)
				{
					var versionToUse = dataVersionProvider.GetVersionForData("vortex_reward");
					var lootTable = dataManager.GetLootTable(tierDef.lootTable, versionToUse);
					if(lootTable != null)
					{
						lootTableEvaluatorInput.Parameters.Add(new LootTableEvaluatorInput.Parameter() { LootTable = lootTable, Value = 1, Version = versionToUse });
					}
				}
			}

			return BlackcombLootEvaluator.Evaluate(lootTableEvaluatorInput, dataManager, random);
		}

		/// <summary>
		/// Adds vortexLootRolls parameters for each tier whose table resolves and silently skips
		/// tiers whose table does not.
		/// </summary>
		public static LootTableEvaluatorOutput DoLootForVortexReward(SimDataManager dataManager, List<SimVortexTierDefinition> vortexDefs, IRandomNumberProvider random, IDataVersionProvider dataVersionProvider)
		{
			var lootTableEvaluatorInput = new LootTableEvaluatorInput();
			for (int i = 0; i < vortexDefs.Count; i++)
			{
				var versionToUse = dataVersionProvider.GetVersionForData("vortex_reward");
				var lootTable = dataManager.GetLootTable(vortexDefs[i].lootTable, versionToUse);
				if (lootTable != null)
				{
					for (int k = 0; k < SacrificeVars.vortexLootRolls; k++)
					{
						lootTableEvaluatorInput.Parameters.Add(new LootTableEvaluatorInput.Parameter() { LootTable = lootTable, Value = 1, Version = versionToUse });
					}
				}
			}

			return BlackcombLootEvaluator.Evaluate(lootTableEvaluatorInput, dataManager, random);
		}

		/// <summary>
		/// Walks the tiers in the reverse of their returned order and stops at the first whose
		/// threshold the points reach. If the order ascends by threshold, that is the highest tier
		/// earned. If the points reach no threshold, the last tier visited is kept rather than
		/// null. Only an empty tier set throws the "no tiers" exception.
		/// </summary>
		public static SimSacrificeTierDefinition GetSacrificeTier(SimDataManager simDataManager, int sacrificePoints, int sacrificeDataVersion)
		{
			SimSacrificeTierDefinition sacrificeDef = null;

			var sacrificeTiers = simDataManager.GetAllTunableObjectsOfType(SimDataTypes.SacrificeTiers, sacrificeDataVersion).Reverse();
			foreach (KeyValuePair<int, SimTunableObject> kv in sacrificeTiers)
			{
				sacrificeDef = (SimSacrificeTierDefinition)kv.Value;
				if (sacrificePoints >= sacrificeDef.sacrificeValue)
					break;
			}

			if (sacrificeDef == null)
			{
				throw new Exception(string.Format(" - No sacrifice tiers found for points ({0}) !!", sacrificePoints));
			}

			// Every returned tier names a loot table, so later lookups in DoLootForSacrifice have
			// a name to resolve.
			if (sacrificeDef != null && string.IsNullOrEmpty(sacrificeDef.lootTable))
			{
				throw new Exception(string.Format("Sacrifice tier {0} has an invalid loot table", sacrificeDef.id));
			}

			return sacrificeDef;
		}

		public static int CalculateLootRollsForSacrifice(SimSacrificeTierDefinition sacrDef, int sacrificeValue)
		{
			// The division is integer, so the floor changes nothing. For example, 350 points on a
			// 100-point tier give 3 rolls. A tier threshold of zero throws DivideByZeroException.
			var lootRolls = (int)Math.Floor((double)(sacrificeValue / sacrDef.sacrificeValue));
			return lootRolls;
		}

		public static LootTableEvaluatorOutput DoLootForSacrifice(SimDataManager simDataManager, SimSacrificeTierDefinition sacrificeDef, int sacrificeValue, IRandomNumberProvider random, IDataVersionProvider dataVersionProvider)
		{
			var lootTableEvaluatorInput = new LootTableEvaluatorInput();

			var lootRolls = CalculateLootRollsForSacrifice(sacrificeDef, sacrificeValue);

			// No need to check for overridden version because when sacrifice is calculated based on TOTAL points not sacriface per transaction
			var versionToUse = dataVersionProvider.GetVersionForData("sacrifice_reward");

			var lootTable = simDataManager.GetLootTable(sacrificeDef.lootTable, versionToUse);

			if (lootTable != null)
			{
				for (int i = 0; i < lootRolls; i++)
				{
					lootTableEvaluatorInput.Parameters.Add(new LootTableEvaluatorInput.Parameter() { LootTable = lootTable, Value = 1, Version = versionToUse });
				}
			}
			else
			{
				// A missing table is an error here, unlike the vortex paths, which skip it.
				throw new Exception(String.Format("No loot table found {0}",sacrificeDef.lootTable));
			}

			// Zero rolls, meaning points below the tier threshold, return the warning result
			// without calling the evaluator.
			if (lootTableEvaluatorInput.Parameters.Count == 0)
			{
				return new LootTableEvaluatorOutput()
				{
					Result = LootTableEvaluationResult.WarningEmptyLootInput
				};
			}

			return BlackcombLootEvaluator.Evaluate(lootTableEvaluatorInput, simDataManager, random);
		}

		public static LootTableEvaluatorOutput DoLootForIntervalReward(SimDataManager simDataManager, long playerRank, int rewardType, int rewardCount, IRandomNumberProvider random, IDataVersionProvider dataVersionProvider)
		{
			var lootTableEvaluatorInput = new LootTableEvaluatorInput();

			// The version key and the table name both depend on the reward type, and the table
			// also depends on player rank. Each of the rewardCount rolls is worth 1.
			var versionKey = IntervalRewardHelper.GetVersionKeyForRewardType(rewardType);
			var versionToUse = dataVersionProvider.GetVersionForData(versionKey);
			string lootTableToUse = IntervalRewardHelper.GetLootTableForIntervalReward(simDataManager, dataVersionProvider, playerRank, rewardType);

			var lootTable = simDataManager.GetLootTable(lootTableToUse, versionToUse);
			if (lootTable != null)
			{
				for (int i = 0; i < rewardCount; i++)
				{
					lootTableEvaluatorInput.Parameters.Add(new LootTableEvaluatorInput.Parameter() { LootTable = lootTable, Value = 1, Version = versionToUse });
				}
			}
			else
			{
				throw new Exception(String.Format("RANDOMTEST:: Loot table not found {0}", lootTableToUse));
			}

			// A rewardCount of zero or less leaves the input empty, and the warning result is
			// returned.
			if (lootTableEvaluatorInput.Parameters.Count == 0)
			{
				return new LootTableEvaluatorOutput()
				{
					Result = LootTableEvaluationResult.WarningEmptyLootInput
				};
			}

			return BlackcombLootEvaluator.Evaluate(lootTableEvaluatorInput, simDataManager, random);
		}

		public static LootTableEvaluatorOutput DoLootForSellItem(SimDataManager simDataManager, long itemDefId, int itemLevel, IRandomNumberProvider rng, long quantity, IDataVersionProvider dataVersionProvider)
		{
			var simItemDef = simDataManager.GetDatabaseSimItemDefinition((int)itemDefId);
			return DoLootForSellItem(simDataManager, simItemDef, itemLevel, rng, quantity, dataVersionProvider);
		}


		public static LootTableEvaluatorOutput DoLootForSellItem(SimDataManager simDataManager, SimItemDefinition simItemDef, int itemLevel, IRandomNumberProvider random, long quantity, IDataVersionProvider dataVersionProvider)
		{
			var lootTableEvaluatorInput = new LootTableEvaluatorInput();

			// Types without a sell key, anything other than characters, talismans, echoes and
			// runes, use table version 1.
			int versionToUse = 1;
			switch (simItemDef.dataType)
			{
				case SimDataTypes.Characters:
					versionToUse = dataVersionProvider.GetVersionForData("sell_character");
					break;
				case SimDataTypes.Talisman:
					versionToUse = dataVersionProvider.GetVersionForData("sell_talisman");
					break;
				case SimDataTypes.Echoes:
					versionToUse = dataVersionProvider.GetVersionForData("sell_echo");
					break;
				case SimDataTypes.Runes:
					versionToUse = dataVersionProvider.GetVersionForData("sell_rune");
					break;
			}

			var lootTable = simDataManager.GetLootTable(simItemDef.sellTable, versionToUse);
			if (lootTable != null)
			{
				// The roll value is the item's loot value at its actual level times the quantity,
				// which is cast to int. An item with no sell table yields the empty-input warning.
				lootTableEvaluatorInput.Parameters.Add(new LootTableEvaluatorInput.Parameter() { LootTable = lootTable, Version = versionToUse, Value = CalculateLootValueSellItem(simDataManager, simItemDef, itemLevel) * (int)quantity });
			}

			if (lootTableEvaluatorInput.Parameters.Count == 0)
			{
				return new LootTableEvaluatorOutput()
				{
					Result = LootTableEvaluationResult.WarningEmptyLootInput
				};
			}

			return BlackcombLootEvaluator.Evaluate(lootTableEvaluatorInput, simDataManager, random);
		}

		/// <summary>
		/// Characters and talismans use lootValueOverride when it is nonzero. Otherwise they read a
		/// per-star, per-level table at version 1. All other types use the override if it is
		/// positive, else lootValue, and a result of 0 throws InvalidOperationException.
		/// </summary>
		public static int CalculateLootValueSellItem(SimDataManager simDataManager, SimItemDefinition simItemDef, long itemInstanceLevel)
		{
			bool isDynamicValueType = false;
			int lootValue = 0;
			switch (simItemDef.dataType)
			{
				// We still use default lootValueOverride if set
				case SimDataTypes.Characters:
				case SimDataTypes.Talisman:
					lootValue = simItemDef.lootValueOverride;
					isDynamicValueType = true;
					break;

				// If we have an override use that, otherwise use the default lootValue
				default:
					lootValue = simItemDef.lootValueOverride > 0 ? simItemDef.lootValueOverride : simItemDef.lootValue;
					break;
			}

			// IF the itemDef dynamic type has no lootValueOverride
			if (lootValue == 0)
			{
				// If the SimItemDefinition isn't a dynamic type it shouldn't be here so throw an unknown exception
				if (!isDynamicValueType)
				{
					throw new System.InvalidOperationException();
				}

				var lookupType = GetLootLookupTypeForSimDef(simItemDef);
				var lootLookupTunables = simDataManager.GetAllTunableObjectsOfType(lookupType, 1);
				SimTunableObject lootLootValueTunable;
				// A star level with no lookup entry gives a value of 0 instead of an error.
				if (!lootLookupTunables.TryGetValue(simItemDef.starLevel, out lootLootValueTunable))
				{
					return lootValue;
				}

				var lootValueTunableLookupDef = lootLootValueTunable as SimLootValueLookupDefinition;
				// Levels are 1-based. For example, LevelValues [10, 20, 30] give 20 at level 2 and
				// fall through to 0 at level 5; a level of 0 indexes -1 and throws.
				if (itemInstanceLevel <= lootValueTunableLookupDef.LevelValues.Length)
				{
					return lootValueTunableLookupDef.LevelValues[itemInstanceLevel - 1];
				}
			}

			return lootValue;
		}

		public static int GetRollSequenceFromItemDTO(ItemInstanceDTO itemInstanceDTO)
		{
			// A missing "rollSequence" meta value reads as 0. A non-numeric value makes int.Parse
			// throw.
			var metaMap = MetaHelper.GetMetaMap(itemInstanceDTO);
			int rollSequence = int.Parse(MetaHelper.ReadMetaValue(metaMap, "rollSequence", "0"));
			return rollSequence;
		}

		/// <summary>
		/// Only characters and talismans reach this from CalculateLootValueSellItem, because every
		/// other type has already thrown or returned before the lookup.
		/// </summary>
		static SimDataTypes GetLootLookupTypeForSimDef(SimItemDefinition simItemDef)
		{
			switch (simItemDef.dataType)
			{
				case SimDataTypes.Characters:
					return SimDataTypes.CharacterLootValues;
				case SimDataTypes.Talisman:
					return SimDataTypes.TalismanLootValues;
				default:
					throw new Exception("No LootValueLookup for item - " + simItemDef.dataType);
			}
		}

		/// <summary>
		/// All four keys must be present and parse as long, or the method returns null instead of a
		/// partial item. The loot type is narrowed to int before the enum cast.
		/// </summary>
		public static LootOutput.Item DeserializeLootOutput(Dictionary<string, string> lootItem)
		{
			var lootType = string.Empty;
			var itemDefId = string.Empty;
			var defaultQty = string.Empty;
			var altQty = string.Empty;

			long lootTypeLong = 0L;
			long itemDefIdLong = 0L;
			long defaultQtyLong = 0L;
			long altQtyLong = 0L;

			if (!lootItem.TryGetValue(SacrificeKeys.LOOT_TYPE, out lootType))
				return null;

			if (!long.TryParse(lootType, out lootTypeLong))
				return null;

			var loot = (SimLootType)(int)lootTypeLong;

			if (!lootItem.TryGetValue(SacrificeKeys.ITEM_DEF, out itemDefId))
				return null;

			if (!long.TryParse(itemDefId, out itemDefIdLong))
				return null;

			if (!lootItem.TryGetValue(SacrificeKeys.DEF_QTY, out defaultQty))
				return null;

			if (!long.TryParse(defaultQty, out defaultQtyLong))
				return null;

			if (!lootItem.TryGetValue(SacrificeKeys.ALT_QTY, out altQty))
				return null;

			if (!long.TryParse(altQty, out altQtyLong))
				return null;

			return new LootOutput.Item()
			{
				LootType = loot,
				ItemDefId = itemDefIdLong,
				DefaultQty = defaultQtyLong,
				AltQty = altQtyLong
			};
		}

		public static LootOutput.Item DeserializeLootOutput(string lootString)
		{
			// The JSON must be an object whose values load as strings, since the result is read as
			// a string-to-string map.
			var lootItem = global::common.x.tinyjson.JSON.Load(lootString).Make<Dictionary<string, string>>();

			return DeserializeLootOutput(lootItem);
		}
	}
}
