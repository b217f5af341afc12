/*
 * Holds the upgrade and evolution logic for an item model. It projects the level, xp and stat
 * changes an xp award would produce, reads the item's stored xp from its JSON metadata, and prices
 * and performs evolution. All of this works through the given model, reading its inventory record
 * and level state and asking it for upgraded definitions and stat details. The evolution price is
 * cached between GetEvolutionPrice and ModelEvolve, so the spend event carries a real price only
 * if GetEvolutionPrice ran first.
 */
using System.Collections.Generic;

using Lornetro;
using Lornetro.Events;
using Lornetro.UpgradableModel;

using common.x.tinyjson;
using common.x.tinyjson.types;
using online.common.services.itemtx;

internal partial class ItemUpgradeModelComponent
{
	private IUpgradableModelForComponent model;

	/// <summary>
	/// -1 means the price has not been computed yet.
	/// </summary>
	private int cachedEvolutionPrice;

	public ItemUpgradeModelComponent(IUpgradableModelForComponent model, SimDataTypes rankDataType)
	{
		cachedEvolutionPrice = -1;
		this.model = model;
		this.rankDataType = rankDataType;
	}

	public UpgradeData GetUpgradeDataForXp(int awardedXp, SimItemUpgradeableDefinition simDefinition, SimItemUpgradeableDefinition BaseSimDefinition)
	{
		UpgradeData upgradeData = new UpgradeData();
		int currentXp = GetXPForItemDto();
		long calculatedLevel;
		int calculatedXp;
		// The growth curve is picked by the item's star level, and its Data array holds the base
		// xp of level L at index L-1.
		SimGrowthCurveDefinition growthCurve = GameLoader.DataManager.GetAllTunableObjectsOfType(rankDataType)[simDefinition.starLevel] as SimGrowthCurveDefinition;
		int maxTierLevel = GlobalVars.GetMaxLevelForItemTier(simDefinition.dataType, simDefinition.starLevel);
		bool levelChanged = UpgradeableRankDataIndexes.CalculateLevelChange(growthCurve.Data, maxTierLevel, simDefinition.starLevel, model.ItemDTO.level, currentXp, awardedXp, out calculatedLevel, out calculatedXp);

		long upgradedLevel;
		// The level rises only when the model is below max and the award crosses a level boundary;
		// otherwise the level stays and only xp is projected.
		if (!model.IsMaxLevel && levelChanged)
		{
			upgradedLevel = calculatedLevel;
			upgradeData.projectedXp = calculatedXp;
			int nextLevel = model.ItemDTO.level + 1;
			upgradeData.nextLevelBaseXp = growthCurve.Data[nextLevel - 1];
			if (upgradedLevel == simDefinition.MaxLevel)
			{
				upgradeData.isMaxLevel = true;
			}
		}
		else
		{
			upgradedLevel = model.ItemDTO.level;
			// With no xp awarded, the stored xp is shown instead of the calculated value.
			upgradeData.projectedXp = awardedXp != 0 ? calculatedXp : GetXPForItemDto();
			// At max level the next level is clamped to MaxLevel so the curve index stays in
			// range.
			int nextLevel = model.ItemDTO.level == simDefinition.MaxLevel ? simDefinition.MaxLevel : model.ItemDTO.level + 1;
			upgradeData.nextLevelBaseXp = growthCurve.Data[nextLevel - 1];
			if (upgradedLevel == simDefinition.MaxLevel)
			{
				upgradeData.isMaxLevel = true;
			}
		}

		SimItemUpgradeableDefinition upgradedDefinition = model.CreateUpgradedItemDefinition(BaseSimDefinition, (int)upgradedLevel);
		upgradeData.projectedLevelBaseXp = growthCurve.Data[upgradedLevel - 1];
		// Example: upgrading to level 6 of 10 gives projectedLevelBaseXp Data[5] and
		// projectedNextLevelBaseXp Data[6], while at level 10 both equal Data[9].
		if (upgradedLevel < simDefinition.MaxLevel)
		{
			upgradeData.projectedNextLevelBaseXp = growthCurve.Data[upgradedLevel];
		}
		else
		{
			upgradeData.projectedNextLevelBaseXp = upgradeData.projectedLevelBaseXp;
		}

		upgradeData.currentLevelBaseXp = growthCurve.Data[model.ItemDTO.level - 1];
		upgradeData.currentLevel = model.ItemDTO.level;
		upgradeData.upgradedLevel = upgradedLevel;
		upgradeData.currentXp = currentXp;
		upgradeData.maxLevelBaseXp = growthCurve.Data[simDefinition.MaxLevel - 1];
		upgradeData.AddDetails(model.GetPowerUpDetails(simDefinition, upgradedDefinition));
		return upgradeData;
	}

	/// <summary>
	/// Fills only a fixed subset (next base xp 1, upgraded level 1) and takes stat changes against
	/// another item definition instead of a growth curve.
	/// </summary>
	public UpgradeData GetUpgradeDataForDefinition(SimItemDefinition itemDef, SimItemUpgradeableDefinition simDefinition)
	{
		return new UpgradeData
		{
			currentLevel = model.ItemDTO.level,
			nextLevelBaseXp = 1,
			projectedXp = GetXPForItemDto(),
			isMaxLevel = model.IsMaxLevel,
			upgradedLevel = 1,
			upgradeStatsDetail = model.GetPowerUpDetails(simDefinition, itemDef)
		};
	}

	public int GetXPForItemDto()
	{
		Dictionary<string, string> meta = null;
		if (model.ItemDTO.meta == null)
		{
			meta = new Dictionary<string, string>();
		}
		else
		{
			// The metadata is a JSON object turned into a string dictionary; a null metadata
			// string counts as having no entries.
			Variant json = JSON.Load(model.ItemDTO.meta);
			JSON.MakeInto<Dictionary<string, string>>(json, out meta);
		}

		int xp = 0;
		string xpValue = string.Empty;
		if (meta.TryGetValue(blackcomb.client.services.match.ExperienceMetaTags.LEVEL_META_CLAZZ, out xpValue))
		{
			// A missing key gives 0, and int.Parse throws if the stored value is not an integer.
			xp = int.Parse(xpValue);
		}
		return xp;
	}

	public bool ModelEvolve()
	{
		// The cached price is taken and the cache cleared before the server call, so the next
		// GetEvolutionPrice recomputes for the evolved item; if nothing was cached the event gets
		// -1.
		int evolutionPrice = cachedEvolutionPrice;
		cachedEvolutionPrice = -1;
		ItemInstanceDTO evolvedItem;
		bool evolved = BlackcombOnlineManager.Instance.Client.InventoryClient.EvolveItem(model.ItemInstanceId, out evolvedItem);
		// The model refresh and the spend event happen only when the evolve call succeeds.
		if (evolved)
		{
			model.ItemDTO = evolvedItem;
			model.ModelChanged();
			Singleton<EventBus>.Instance.Send<OnEconomyEvent>(new OnGoldSpentEvent(evolvedItem, evolutionPrice, ""));
		}
		return evolved;
	}

	public int GetEvolutionPrice(SimItemUpgradeableDefinition simDefinition)
	{
		// Once cached, the total is returned for whatever definition is passed, until ModelEvolve
		// clears it.
		if (cachedEvolutionPrice == -1)
		{
			cachedEvolutionPrice = 0;
			foreach (KeyValuePair<SimItemDefinition, int> ingredient in simDefinition.EvolutionRecipe.Ingredients)
			{
				// Each ingredient costs goldRatio × lootValue × GoldValue × quantity, truncated to
				// int per ingredient: lootValue 10, GoldValue 2, quantity 3 and goldRatio 0.5 give
				// 30.
				float ingredientValue = ingredient.Key.lootValue * GlobalVars.GoldValue * ingredient.Value;
				cachedEvolutionPrice += (int)(ingredient.Key.goldRatio * ingredientValue);
			}
		}
		return cachedEvolutionPrice;
	}

	public bool CanEvolve()
	{
		return model.HasEvolution && model.IsMaxLevel;
	}

	public bool IsMaxLevel(SimItemDefinition simDefinition)
	{
		// Compares against the tier max from GlobalVars, not the model's own IsMaxLevel.
		return model.ItemDTO.level == GlobalVars.GetMaxLevelForItemTier(simDefinition.dataType, simDefinition.starLevel);
	}
}
