/*
 * Turns gameplay events from the Lornetro event types into legacy analytics calls, with one
 * handler per event type. Each handler reads the event arguments, looks up the static item or
 * fragment definition through GameLoader.DataManager where needed, builds a dictionary of
 * parameters under LEGACY keys, and passes an event name, a numeric value, a label and that
 * dictionary to TrackEvent. The tutorial handler is the only one that reads and writes persisted
 * state (analyticsData.savedData) and calls FlushEvents. The sacrifice handler is the only one
 * that sends several events in one call, one per character and then a summary.
 */
using System.Collections.Generic;
using Lornetro;
using Lornetro.Events;
using blackcomb.common.services.inventory;
using UnityEngine;

public partial class BlackcombAnalytics : MonoBehaviour
{
    /// <summary>
    /// Records each tutorial step once per logged-in user. Null or empty tutorial ids are ignored.
    /// </summary>
    void OnTutorialEvent(object sender, OnTutorialEvent args)
    {
        string id = args.tutorialId;
        if (!string.IsNullOrEmpty(id))
        {
            // This set lives in the saved analytics data, so the "already tracked" check holds
            // across sessions as far as that data is saved.
            HashSet<string> events = analyticsData.savedData.tutorialEventsTriggered;
            // The key joins the login user id and the tutorial id with no separator, so user "u1"
            // with tutorial "7" gives "u17". This lets different accounts on one device each
            // record the same tutorial.
            string playerUniqueEventId = BlackcombOnlineManager.Instance.LoginUserId + id;
            // The key is added before tracking, so a repeat of the same step for the same user
            // sends nothing at all, including the nav provider call.
            if (!events.Contains(playerUniqueEventId))
            {
                events.Add(playerUniqueEventId);
                TrackEvent(LEGACY.tutorial, 0.0, id, null);
                // The flush follows the track call right away, so tutorial steps are sent without
                // waiting for later events.
                FlushEvents();
                // The nav provider is optional. When it is null, only the legacy event is sent.
                if(navAnlyticsProvider != null)
                {
                    navAnlyticsProvider.TrackTutorialStepEvent(BlackcombOnlineManager.Instance.LoginUserId, id, null);
                }
            }
        }
    }

    /// <summary>
    /// Sends one talisman event whose name depends on the runtime subtype of args. The `is` checks
    /// are tested in order and the first match wins. A subtype matching none of them builds the
    /// parameters but sends nothing.
    /// </summary>
    void OnTalismanEvent(object sender, TalismanEvent args)
    {
        var talisman = args.talismanDTO;
        if (talisman != null)
        {
            // The `as` cast gives null when the definition is not a SimTalismanDefinition, and the
            // initializer below would then throw a NullReferenceException. So itemDef_id must name
            // a talisman definition.
            var talismanDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)talisman.itemDef_id) as SimTalismanDefinition;
            var param = new Dictionary<string, object>
            {
                {LEGACY.itemDefID, talisman.itemDef_id},
                {LEGACY.level, talisman.level},
                {LEGACY.starLevel, talismanDef.starLevel},
                {LEGACY.talismanType, talismanDef.talismanType},
                {LEGACY.affinity, talismanDef.Affinity},
                {LEGACY.itemName, talismanDef.name}
            };

            if (args is TalismanViewedEvent)
            {
                TrackEvent(LEGACY.itemViewed, 0.0, string.Empty, param);
            }
            else if (args is TalismanEquippedEvent)
            {
                TrackEvent(LEGACY.itemEquipped, 0.0, string.Empty, param);
            }
            else if (args is TalismanSwappedEvent)
            {
                TrackEvent(LEGACY.itemChanged, 0.0, string.Empty, param);
            }
            else if (args is TalismanUnequippedEvent)
            {
                TrackEvent(LEGACY.itemUnequipped, 0.0, string.Empty, param);
            }
            else if (args is TalismanEvolvedEvent)
            {
                TrackEvent(LEGACY.talismanEvolved, 0.0, string.Empty, param);
            }
            else if (args is TalismanPoweredUpEvent)
            {
                TrackEvent(LEGACY.talismanPowered, 0.0, string.Empty, param);
            }
        }
    }

    /// <summary>
    /// Works the same way as the talisman handler, for character evolve, power-up and level-up
    /// subtypes. Any other subtype sends nothing.
    /// </summary>
    void OnCharacterEvent(object sender, CharacterEvent args)
    {
        var character = args.characterDTO;
        if (character != null)
        {
            // Same precondition as in the talisman handler: itemDef_id must resolve to a
            // SimCharacterDefinition, or charDef is null and the parameter initializer throws.
            var charDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)character.itemDef_id) as SimCharacterDefinition;
            var param = new Dictionary<string, object>
            {
                {LEGACY.itemDefID, character.itemDef_id},
                {LEGACY.level, character.level},
                {LEGACY.starLevel, charDef.starLevel},
                {LEGACY.characterType, charDef.classType},
                {LEGACY.affinity, charDef.Affinity},
                {LEGACY.itemName, charDef.name}
            };

            if (args is CharacterEvolvedEvent)
            {
                TrackEvent(LEGACY.characterEvolved, 0.0, string.Empty, param);
            }
            else if (args is CharacterPoweredUpEvent)
            {
                TrackEvent(LEGACY.characterPowered, 0.0, string.Empty, param);
            }
            else if (args is CharacterLevelUpEvent)
            {
                // Only level-up fills the value and label arguments, with the new level and the
                // character name. The other branches pass 0 and an empty label.
                TrackEvent(LEGACY.characterLeveled, character.level, charDef.name, param);
            }
        }
    }

    /// <summary>
    /// Adds value to a counter held as a boxed object and returns the sum boxed again. The stored
    /// object must be a boxed int. Any other boxed type makes the unboxing cast throw an
    /// InvalidCastException, which is why the sacrifice counters start as int literal 0.
    /// </summary>
    private object UpdateEventCounter(object parameter, int value)
    {
        return ((int)parameter + value);
    }

    /// <summary>
    /// The three fragment handlers share one pattern: look up the fragment definition, then send
    /// the fragment id as the numeric value and the fragment name as the label.
    /// </summary>
    void OnClaimItemFromFragment(object sender, ClaimItemFragmentEvent args)
    {
        // This is a direct cast, not `as`, so a definition of another type throws an
        // InvalidCastException here rather than giving null.
        var fragDef = (SimFragmentDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Fragments, (int)args.fragmentDefId);
        var param = new Dictionary<string, object>
        {
            {LEGACY.fragmentDefID, args.fragmentDefId},
            {LEGACY.itemName, fragDef.name},
            {LEGACY.itemDefID, fragDef.itemDefId},
            {LEGACY.asItemQuantityRedeemed, fragDef.itemQuantityRedeemed},
            {LEGACY.fromQuantity, args.fromQuantity},
            {LEGACY.claimCost, args.claimCost}
        };
        // The dictionary carries both sides of the claim: how many fragments were spent
        // (fromQuantity), at what claimCost, and how many of itemDefId the definition grants.
        TrackEvent(LEGACY.claimItemFragment, args.fragmentDefId, fragDef.name, param);
    }

    /// <summary>
    /// Sends a fragment conversion with the quantities before (fromQuantity) and after
    /// (toQuantity).
    /// </summary>
    void OnConvertFragment(object sender, ConvertFragmentEvent args)
    {
        var fragDef = (SimFragmentDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Fragments, (int)args.fragmentDefId);
        var param = new Dictionary<string, object>
        {
            {LEGACY.fragmentDefID, args.fragmentDefId},
            {LEGACY.itemName, fragDef.name},
            {LEGACY.toQuantity, args.toQuantity},
            {LEGACY.fromQuantity, args.fromQuantity}
        };
        TrackEvent(LEGACY.convertItemFragment, args.fragmentDefId, fragDef.name, param);
    }

    /// <summary>
    /// Sends fragment collection with its source and the current quantity held.
    /// </summary>
    void OnCollectFragment(object sender, CollectFragmentEvent args)
    {
        var fragDef = (SimFragmentDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Fragments, (int)args.fragmentDefId);
        var param = new Dictionary<string, object>
        {
            {LEGACY.fragmentDefID, args.fragmentDefId},
            {LEGACY.itemName, fragDef.name},
            {LEGACY.asFragmentCollectionSource, args.collectionSource},
            {LEGACY.asFragmentQuantity, args.currentQuantity}
        };
        TrackEvent(LEGACY.collectItemFragment, args.fragmentDefId, fragDef.name, param);
    }

    /// <summary>
    /// Sends one sacrificeChar event per character, then one characterScrificed summary whose
    /// dictionary counts the whole group by star level, affinity and assassin type. An empty
    /// character list sends only the summary, with every counter at 0.
    /// </summary>
    void OnSacrificeEvent(object sender, SacrificeEvent args)
    {
        var characters = args.characters;
        //set up default counters for parameters.
        double totalSacrificeValue = 0;
        // Every counter must start as an int so UpdateEventCounter can unbox it. totalLevel and
        // seqNum are copied once and never changed by the loop.
        var param = new Dictionary<string, object>
        {
            {LEGACY.totalValue, 0},
            {LEGACY.swapChar, 0},
            {LEGACY.oneStarChar, 0},
            {LEGACY.twoStarChar, 0},
            {LEGACY.threeStarChar, 0},
            {LEGACY.fourStarChar, 0},
            {LEGACY.fiveStarChar, 0},
            {LEGACY.present, 0},
            {LEGACY.past, 0},
            {LEGACY.future, 0},
            {LEGACY.space, 0},
            {LEGACY.@void, 0},
            {LEGACY.totalLevel, args.playerLevel},
            {LEGACY.seqNum,args.sacrificeSequence}
        };
        for (int i = 0; i < characters.Count; ++i)
        {
            var charDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)characters[i].itemDef_id) as SimCharacterDefinition;
            var param1 = new Dictionary<string, object>
            {
                {LEGACY.itemDefID, characters[i].itemDef_id},
                {LEGACY.level, characters[i].level},
                {LEGACY.starLevel, charDef.starLevel},
                {LEGACY.characterType, charDef.classType},
                {LEGACY.affinity, charDef.Affinity},
                {LEGACY.itemName, charDef.name},
                {LEGACY.seqNum,args.sacrificeSequence}
            };
            // Each per-character event carries the sacrifice sequence number, so it can be matched
            // to the summary sent after the loop.
            TrackEvent(LEGACY.sacrificeChar, characters[i].level, charDef.name, param1);
            // totalValue adds the raw sacrificeValue from each definition. It differs from
            // totalSacrificeValue on the next line, which also takes level, max level, star level
            // and skill shards into account.
            param[LEGACY.totalValue] = UpdateEventCounter(param[LEGACY.totalValue], charDef.sacrificeValue);
            // This computed total becomes the summary event's numeric value, while the raw total
            // stays in the dictionary.
            totalSacrificeValue += SacrificeHelper.CalculateSacrificeValue(characters[i].level, charDef.MaxLevel, charDef.starLevel, SacrificeHelper.GetSkillShardCount(characters[i].meta), charDef.sacrificeValue);
            // Assassins are counted in swapChar in addition to their star and affinity buckets, so
            // one character can raise three counters.
            if (charDef.agentType == AgentTypes.Assassin)
            { // swapper
                param[LEGACY.swapChar] = UpdateEventCounter(param[LEGACY.swapChar], 1);
            }
            // Only star levels 1 to 5 have a bucket. Any other star level is left out of the star
            // counts but still counts toward totalValue.
            switch (charDef.starLevel)
            {
                case 1:
                    param[LEGACY.oneStarChar] = UpdateEventCounter(param[LEGACY.oneStarChar], 1);
                    break;
                case 2:
                    param[LEGACY.twoStarChar] = UpdateEventCounter(param[LEGACY.twoStarChar], 1);
                    break;
                case 3:
                    param[LEGACY.threeStarChar] = UpdateEventCounter(param[LEGACY.threeStarChar], 1);
                    break;
                case 4:
                    param[LEGACY.fourStarChar] = UpdateEventCounter(param[LEGACY.fourStarChar], 1);
                    break;
                case 5:
                    param[LEGACY.fiveStarChar] = UpdateEventCounter(param[LEGACY.fiveStarChar], 1);
                    break;
                default:
                    break;
            }
            // Affinities other than the five listed fall through without a default and raise no
            // counter. For example, a 3-star Past character plus a 3-star Future assassin gives
            // threeStarChar 2, past 1, future 1 and swapChar 1.
            switch (charDef.Affinity)
            {
                case SimItemAffinityTypes.Present:
                    param[LEGACY.present] = UpdateEventCounter(param[LEGACY.present], 1);
                    break;
                case SimItemAffinityTypes.Past:
                    param[LEGACY.past] = UpdateEventCounter(param[LEGACY.past], 1);
                    break;
                case SimItemAffinityTypes.Future:
                    param[LEGACY.future] = UpdateEventCounter(param[LEGACY.future], 1);
                    break;
                case SimItemAffinityTypes.Space:
                    param[LEGACY.space] = UpdateEventCounter(param[LEGACY.space], 1);
                    break;
                case SimItemAffinityTypes.Void:
                    param[LEGACY.@void] = UpdateEventCounter(param[LEGACY.@void], 1);
                    break;
            }
        }
        // A fixed label groups every summary event under LEGACY.sacrificeGroup, whatever
        // characters were sacrificed.
        TrackEvent(LEGACY.characterScrificed, totalSacrificeValue, LEGACY.sacrificeGroup, param);
    }

    void OnVortexEvent(object sender, VortexEvent args)
    {
        var param = new Dictionary<string, object>
        {
            {LEGACY.asSacrificeSequence, args.sacrificeSequence}
        };
        // The player's rank is the numeric value, and the sacrifice sequence links this bonus to a
        // sacrifice.
        TrackEvent(LEGACY.vortexBonus, args.playerRank, LEGACY.vortexCatagrory, param);
    }

    /// <summary>
    /// Sends a snapshot of account progress and spending at the moment of this unlock, all in the
    /// dictionary with a value of 0.
    /// </summary>
    void OnBNWUnlocked(object sender, BNWUnlockEvent args)
    {
        var param = new Dictionary<string, object>
        {
            {LEGACY.characterCount, args.characterCount},
            {LEGACY.talismanCount, args.talismanCount},
            {LEGACY.lifetimeSpend, args.lifeTimeSpend},
            {LEGACY.starterPurchased, args.starterPurchased},
            {LEGACY.lStarterPurchased, args.lStarterPurchased},
            {LEGACY.questsCompletedCount, args.clearedQuestCount},
            {LEGACY.skullCount, args.skullCount},
            {LEGACY.highestCharacterLevel, args.highestCharacterLevel},
            {LEGACY.highestTalismanLevel, args.highestTalismanLevel}
        };
        TrackEvent(LEGACY.bnwUnlock, 0, string.Empty, param);
    }

    void OnIntervalRewardFirstInteraction(object sender, IntervalRewardFirstInteractionEvent args)
    {
        var param = new Dictionary<string, object>
        {
            {LEGACY.PmType, args.rewardType.ToString()}
        };
        // The value is the reward type's underlying enum number and the label is its name, so both
        // forms of the type are sent.
        TrackEvent(LEGACY.pmOnboardEvent, (int)args.rewardType, args.rewardType.ToString(), param);
    }

    void OnIntervalRewardClaimed(object sender, IntervalRewardClaimEvent args)
    {
        var param = new Dictionary<string,object>
        {
            {LEGACY.PmType, args.rewardType.ToString()},
            {LEGACY.numSouls, args.numberCollected},
            {LEGACY.incomePerHour, args.secondsUntilNextAvailability}
        };
        // The number collected is the numeric value, and the reward type's name is both the label
        // and the PmType entry.
        TrackEvent(LEGACY.pmTypeCollect, args.numberCollected, args.rewardType.ToString(), param);
    }
}
