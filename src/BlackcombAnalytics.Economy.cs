/*
 * Turns economy, gacha, store, sale, slot, load-time and battle notifications into analytics
 * calls. Each handler reads its event args and looks up item or quest data through
 * GameLoader.DataManager or the online client. It then builds a parameter dictionary and passes it
 * to TrackEvent with one numeric value and one label. Purchases also feed TrackEconomyEvent and
 * TrackLootGainedEvent. Sales recompute their gold and post an OnGoldSpentEvent on the EventBus.
 * Match start resets the shared numRevives counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using Lornetro.Events;
using blackcomb.common.random;
using blackcomb.common.versioning;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.services.match;
using blackcomb.common.services.quest;
using LeanplumSDK;
using DordaLia;
using online.common.services.itemtx;
using TalviNia.Store;
using UnityEngine;

public partial class BlackcombAnalytics : MonoBehaviour
{
    void OnEventRewardClaimed(object sender, EventRewardClaimEvent args)
    {
        // The reward sequence number is sent both as the "day" parameter and as the tracked value.
        var eventParams = new Dictionary<string, object>
        {
            { "type", args.rewardType.ToString() },
            { "day",  args.rewardSeq },
            { "resetsFromEventStart",  args.daysFromStart }
        };

        TrackEvent(EventNames.EventRewardClaimed, args.rewardSeq, args.rewardType.ToString(), eventParams);
    }

    void OnGachaScreenOpened(object sender, OnGachaScreenOpened args)
    {
        TrackEvent(EventNames.DeadByDaylightClicked, 0, string.Empty);
    }

    void OnGachaTriggered(object sender, OnGachaTriggered args)
    {
        // Both the view model and the evaluator output must be present, or nothing is tracked.
        var gachaEvent = args.playerSoulViewModel;
        var evaluatorOutput = args.evaluatorOutput;

        if (gachaEvent != null && evaluatorOutput != null)
        {
            // One dictionary is shared by every acquired item: the view-model keys stay fixed, and
            // the name and value keys are overwritten before each TrackEvent call.
            var commonEventParameters = new Dictionary<string, object>
                {
                    { EventParameters.GachaMonsterDefId, gachaEvent.ItemDefId },
                    { EventParameters.GachaMonsterLevel, gachaEvent.Level },
                    { EventParameters.GachaMonsterRarity, gachaEvent.StarLevel },
                    { EventParameters.GachaMonsterSoulType, gachaEvent.Type },
                    { EventParameters.GachaMonsterName, gachaEvent.Name }
                };

            // Each loot item inside each evaluated output produces its own acquisition event, so a
            // pull that yields three items tracks three events.
            foreach (var evaluatedItem in evaluatorOutput)
            {
                foreach (var lootItem in evaluatedItem.Items)
                {
                    var itemDef = GetDefinitionForLootItem(lootItem);

                    // The name from the view model is replaced by the loot item's definition name.
                    commonEventParameters[EventParameters.GachaMonsterName] = itemDef.name;
                    commonEventParameters[EventParameters.GachaMonsterValue] = GetLootValue(lootItem);

                    // Star level is the tracked value and the definition id is the label, so
                    // synthesized resource definitions always report 5.
                    TrackEvent(EventNames.GachaMonsterAcquired, itemDef.starLevel, itemDef.id.ToString(), commonEventParameters);
                }
            }
        }
    }
    /// <summary>
    /// Sums the per-item sell values; an output with no items yields 0.
    /// </summary>
    private int GetLootValue(LootTableEvaluatorOutput loot)
    {
        var lootValue = 0;
        foreach (var item in loot.Items)
        {
            lootValue += GetLootValue(item);
        }
        return lootValue;
    }
    private int GetLootValue(LootTableEvaluatorOutput.Item item)
    {
        // The reference id is treated as an item definition id, and a missing definition counts as
        // worth 0.
        var simItemDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int) item.ReferenceID, 1);

        if (simItemDef == null)
        {
            return 0;
        }
        // Values a single unit (quantity 1L), so the item's own quantity does not scale the
        // result.
        return BlackcombInventoryLootHelpers.CalculateLootValueSellItem(GameLoader.DataManager, simItemDef, 1L);
    }

    /// <summary>
    /// Character, rune, soul, talisman, echo, key and fragment types read a real definition.
    /// Resource-like types get a temporary ResourceType definition. Any other type returns null.
    /// </summary>
    private SimItemDefinition GetDefinitionForLootItem(LootTableEvaluatorOutput.Item item)
    {
        switch (item.Type)
        {
            case SimLootType.Character:
            case SimLootType.Rune:
            case SimLootType.Soul:
            case SimLootType.Talisman:
            case SimLootType.Echo:
            case SimLootType.Key:
            case SimLootType.Fragment:
            {
                // The loot type is cast straight to SimDataTypes, so this relies on the two enums
                // sharing values for these cases.
                var objs = GameLoader.DataManager.GetAllTunableObjectsOfType((SimDataTypes)item.Type, 1);
                // The reference id is used as the index or key into the returned collection, and
                // the `as` cast gives null if that entry is not a SimItemDefinition.
                return objs[(int) item.ReferenceID ] as SimItemDefinition;
            }
            case SimLootType.ProgressionItemSecretLocation:
            case SimLootType.StoryItemTemporalShardPast:
            case SimLootType.StoryItemTemporalShardFuture:
            case SimLootType.StoryItemBookOfSouls:
            case SimLootType.XP:
            case SimLootType.Gold:
            case SimLootType.PlayerXP:
            case SimLootType.Premium:
            case SimLootType.Modifier:
            case SimLootType.Stamina:
            case SimLootType.Social:
            {
                // Resources have no stored definition, so one is built from the loot entry: the
                // type name serves as name and description, and the default quantity serves as
                // loot value.
                return new SimItemDefinition(SimDataTypes.ResourceType)
                {
                    id = (int) item.ReferenceID,
                    name = item.Type.ToString(),
                    lootValue = (int) item.DefaultQuantity,
                    locDescription = item.Type.ToString(),
                    starLevel = 5
                };
            }
        }
        return null;
    }

    void OnEconomyEvent(object sender, OnEconomyEvent args)
    {
        var item = args.item;
        var cost = args.currencySpendAmount;
        var source = args.source;
        // Events with no item, a zero amount or an empty source are dropped.
        if (item != null && cost != 0 && !string.IsNullOrEmpty(source))
        {
            var eventParams = new Dictionary<string, object>();
            string eventName;
            // Gold, stamina and premium each get their own label; any other OnEconomyEvent subtype
            // returns before anything is tracked.
            if (args is OnGoldSpentEvent)
            {
                eventName = EventNames.GoldSpent;
                // Only gold records a Cost parameter, and it flips the sign: an amount of -50
                // becomes Cost 50.
                eventParams[EventParameters.Cost] = -cost;
            }
            else if (args is OnStaminaSpentEvent)
            {
                eventName = EventNames.StaminaSpent;
            }
            else if (args is OnPremiumSpentEvent)
            {
                eventName = EventNames.PremiumSpent;
            }
            else
            {
                return;
            }

            // The Type parameter is added only when the definition lookup succeeds; the id and
            // source are recorded either way.
            var itemDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)item.itemDef_id, 1);
            if (itemDef != null)
            {
                eventParams[EventParameters.Type] = itemDef.dataType;
            }
                
            eventParams[EventParameters.ItemDefId] = item.itemDef_id;
            eventParams[EventParameters.Source] = source;

            // All three currencies share the ItemSpent event name; the tracked value is the
            // negated amount, so -50 is tracked as 50.
            TrackEvent(EventNames.ItemSpent, -cost, eventName, eventParams);
        }
    }

    void OnItemPurchased(object sender, OnItemPurchased args)
    {
        PurchaseItem purchaseItem = args.purchaseItem;
        if (purchaseItem != null)
        {
            Dictionary<string, object> eventParams = GetEconomyEventPayload(purchaseItem);

            string spentCurrencyName = string.Empty;
            double valueSpent = 0.0;

            // Looks up the transaction's parameter rows; a negative change marks currency paid out
            // and a positive change marks items received.
            var itemTxParams = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemTxParamsFromItemTxId(purchaseItem.itemTx_id);

            var outParam = itemTxParams.Where(itemTx => itemTx.outChangeQuantity < 0).ToList();

            // With no negative row the purchase is labelled REAL_MONEY with a value of 0.
            if (outParam.Count == 0)
            {
                valueSpent = 0.0;
                spentCurrencyName = "REAL_MONEY";
            }
            else
            {
                // Only the first negative row is reported, so a purchase paid in two currencies
                // tracks only the first one.
                var firstParam = outParam.First();
                if (firstParam != null)
                {
                    // The spent value keeps its negative sign, for example -200, unlike the sign
                    // flip in OnEconomyEvent.
                    valueSpent = firstParam.outChangeQuantity;
                    spentCurrencyName = GetTypeNameFromItemDefId(firstParam.in_ItemDef_id);
                }
            }


            TrackEvent(EventNames.CurrencySpent, valueSpent, spentCurrencyName, eventParams);

            TrackEconomyEvent(purchaseItem, purchaseItem.catalog);

            // Every positive row is tracked as loot gained from the store; rows with a change of
            // exactly zero are neither spent nor gained.
            var inParams = itemTxParams.Where(itemTx => itemTx.outChangeQuantity > 0).ToList();
            for (int i = 0; i < inParams.Count; ++i)
            {
                var p = inParams[i];
                var itemDefId = p.in_ItemDef_id;
                var change = p.outChangeQuantity;

                TrackLootGainedEvent(itemDefId, change, EventValues.Store);
            }
        }
    }

    private string GetTypeNameFromItemDefId(long itemDefId)
    {
        // A fixed set of definition ids maps to known type names; any other id falls back to the
        // inventory client's data type.
        switch (itemDefId)
        {
            case 3000L:
            case 3005L:
                return SimDataTypes.RuneStone.ToString();
            case 3002L:
            case 3003L:
                return SimDataTypes.SoulStone.ToString();
            case 3004L:
            case 3007L:
                return SimDataTypes.Talisman.ToString();
            case 3001L:
                return SimDataTypes.CharacterFragment.ToString();
            case 4000L:
            case 4001L:
                return EventNames.CoinPacks;
        }

        return BlackcombOnlineManager.Instance.Client.InventoryClient.GetDataTypeFromId(itemDefId).ToString();
    }

    void OnItemSold(object sender, OnItemSold args)
    {
        var item = args.item;
        if (item != null)
        {
            // The version provider is passed into the sell-loot roll below.
            IDataVersionProvider dataVersion = BlackcombOnlineManager.Instance.DataVersionProvider;

            var itemType = InventoryTools.ItemDefIdToSimLootType(item.itemDef_id);
            var itemDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)item.itemDef_id, 1);
            // The sell roll is reproduced with a random provider seeded from the definition's
            // instance id and the item's roll sequence, so the gold reported comes from the same
            // seeded roll.
            var rollSequence = BlackcombInventoryLootHelpers.GetRollSequenceFromItemDTO(item);

            LootTableEvaluatorOutput loot = BlackcombInventoryLootHelpers.DoLootForSellItem(
               GameLoader.DataManager, (int)item.itemDef_id, item.level, new HashExRandomProvider(itemDef.itemInstanceId, rollSequence), 1, dataVersion);

            // Only the gold output of the roll is reported; any other sale outputs are not tracked
            // here.
            var gold = loot.Gold.Quantity;
            var eventParams = new Dictionary<string, object>();
            eventParams[EventParameters.ItemDefId] = item.itemDef_id;
            eventParams[EventParameters.Type] = itemType.ToString();
            eventParams[EventParameters.ItemName] = itemDef.name;
            eventParams[EventParameters.Rarity] = itemDef.starLevel;
            eventParams[EventParameters.Cost] = gold;
            // Sales are recorded as gold only, so the premium parameter is fixed at 0.
            eventParams[EventParameters.Premium] = 0;
            eventParams[EventParameters.Source] = EventValues.PlayerSold;
            TrackEvent(EventNames.ItemSpent, gold, itemDef.name, eventParams);

            // Also announces the sale on the EventBus as a gold event whose amount is the negated
            // gold. A sale worth 120 gold sends -120, cast to int.
            Singleton<EventBus>.Instance.Send<OnEconomyEvent>(new OnGoldSpentEvent(item, (int)-gold, EventValues.SpentItems));
        }
    }

    void OnCharacterSlotAdded(object sender, OnCharacterSlotAdded args)
    {
        var limit = args.slotLimit;

        // The new slot limit is the tracked value.
        TrackEvent(EventNames.SlotExpanded, limit, EventNames.SlotsCharacters);
    }

    void OnTalismanSlotAdded(object sender, OnTalismanSlotAdded args)
    {
        var limit = args.slotLimit;

        TrackEvent(EventNames.SlotExpanded, limit, EventNames.SlotsTalismans);
    }

    void LoadTimeEvent(object sender, LoadTimeEvent args)
    {
        var type = args.type;
        var time = args.time;
        // Load time is rounded to two decimals, so 1.23456 is tracked as 1.23.
        TrackEvent(EventNames.TimingEvent, Math.Round(time, 2), type.ToString());
    }

    void OnWaveEnd(object sender, OnWaveEnd args)
    {
        var sim = BlackcombServiceLocator.Get<BlackUnitySim>();
        // The wave number comes from the sim's current state at the moment the wave ends, and the
        // result is always Completed.
        SendBattleEvent(EventValues.Completed, sim.SimManager.CurrentState.currentWave);
    }

    void SendBattleEvent(string result, int wave)
    {
        var sim = BlackcombServiceLocator.Get<BlackUnitySim>();
        // Debug battles are skipped before any parameters are built.
        if (sim.SimManager.ActiveState.isDebug)
            return;

        var eventParams = new Dictionary<string, object>();
        eventParams.Add(EventParameters.Result, result);
        // Player stat parameters are appended to the dictionary before tracking; the wave number
        // is the tracked value.
        AddPlayerStatParameters(ref eventParams);

        TrackEvent(EventNames.Battle, wave, string.Empty, eventParams);
    }

    void OnMatchStart(object sender, OnMatchStart args)
    {
            // The QA stats singleton is created and initialized on every match start, whether or
            // not the response is present, and is registered to survive scene loads.
            Singleton<GameQAStats>.Create();
            Singleton<GameQAStats>.Instance.Initialize();
            NFDontDestroyOnLoadObjects.AddObject(Singleton<GameQAStats>.Instance);
            
        var resp = args.resp;
        var questId = args.questId;
        if (resp != null)
        {
            // The quest is read from tunable data by the quest id in the args, and a match with an
            // unknown quest is not tracked.
            var quest = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId, 1) as SimQuestDefinition;

            if (quest != null)
            {
                var gameMode = GetGameModeFromMatch(quest);

                var eventParams = new Dictionary<string, object>();
                var cost = quest.playBattleCost;
                eventParams[EventParameters.Category] = EventValues.Battle;
                eventParams[EventParameters.ItemDefId] = quest.id;
                // The battle cost is negated both here and in the tracked value, matching the sign
                // flip used for gold spending.
                eventParams[EventParameters.Cost] = -cost;
                eventParams[EventParameters.Type] = gameMode;
                // Progress snapshot fields and team composition are recorded only for regular
                // dungeons.
                if (quest.IsRegularDungeon())
                {
                    eventParams[EventParameters.QuestsCleared] = BlackcombOnlineManager.Instance.Client.QuestClient.GetClearedQuestCount();
                    eventParams[EventParameters.SkullCount] = BlackcombOnlineManager.Instance.Client.QuestClient.SkullCount();
                    eventParams[EventParameters.MonstersObtained] = InventoryTools.GetCharacterCount(true);
                    eventParams[EventParameters.TalismansObtained] = InventoryTools.GetTalismanCount();
                    eventParams[EventParameters.HighestSwordObtained] = InventoryTools.GetHighestLevelOfItemType(14);
                    eventParams[EventParameters.HighestCatalystObtained] = InventoryTools.GetHighestLevelOfItemType(3);
                    eventParams[EventParameters.TotalMoneySpent] = analyticsData.savedData.lifetimeSpend;
                    eventParams[EventParameters.FirstTimeQuestStart] = !quest.HasBeenPlayed(BlackcombOnlineManager.Instance.Client.QuestClient);
                    TrackMatchTeamCharacters(gameMode, quest, InventoryTools.GetCharactersFromMatchParty(resp.player.partyDTO));
                }

                // A rental is tracked whenever the match client holds a rental collection, using
                // the last played game mode saved in analytics data rather than this quest's mode.
                if(BlackcombOnlineManager.Instance.Client.MatchClient.trooperRentals != null)
                {
                    TrackTrooperRental(analyticsData.savedData.lastPlayedGameMode);
                }

                TrackEvent(EventNames.QuestStart, -cost, EventValues.Spent, eventParams);
            }
        }
        // The revive counter is reset on every match start, including when the response is null or
        // the quest is not found.
        numRevives = 0;
    }

    private string GetItemSourceFromSim(BlackUnitySim sim)
    {
        // Dungeon is checked first, then event, then secret location; a sim matching none of these
        // is reported as Other.
        string source = EventValues.QuestItemsType_Other;

        if (sim.IsRegularDungeon())
        {
            source = EventValues.QuestItemsType_Dungeon;
        }
        else if (sim.IsEventDungeon())
        {
            source = EventValues.QuestItemsType_Event;
        }
        else if (sim.IsSecretLocation())
        {
            source = EventValues.QuestItemsType_Secret;
        }

        return source;
    }
}
