/*
 * Turns gameplay, economy, challenge, purchase and UI events into analytics calls on this
 * component. Most handlers take a game event or service object, pull the figures they need from
 * the online client, the simulation or loaded tuning data, and pass them to TrackEvent or a
 * related tracking helper, mostly under parameter keys ending in _ecosSaved. OnGameplayComplete
 * instead posts level-up events on the event bus. The challenge handlers share sets in
 * analyticsData.savedData that stop a user and challenge pair from being reported twice. The
 * purchase handler adds to the lifetime spend held in that same saved data before flushing queued
 * events.
 */
using TalviNia;
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Lornetro;
using Lornetro.Events;
using Unibill.Impl;
using ICSharpCode.SharpZipLib.GZip;
using common.x.tinyjson;
using online.common.services.itemtx;
using TalviNia.Store;
using online.common.services;
using blackcomb.common.services.dailyChallenges;
using blackcomb.common.services.missionChallenge;
using blackcomb.common.services.inspect;

/// <summary>
/// The BlackcombAnalytics component is the centralized implementation for sending analytics events. It provides insight on the steps a player has taken in the game.
/// </summary>
public partial class BlackcombAnalytics : MonoBehaviour
{
    /// <summary>
    /// Adds one block of keys per Team1 character, with the list position placed inside the key.
    /// For example, two Eddie agents give gameData_eddieId0_ecosSaved and
    /// gameData_eddieId1_ecosSaved, and the ally numbering starts again at 0 under its own prefix.
    /// Dictionary.Add throws on a duplicate key, so the payload must not already hold these keys,
    /// and calling this twice on one payload fails.
    /// </summary>
    private void AddPlayerStatParameters(ref Dictionary<string, object> payload)
    {
        List<SimPlayerAgent> characters = GameplayServiceLocatorHelper.Get<BlackUnitySim>().SimManager.GetCharactersOfFaction(FactionType.Team1);
        // Eddie and Ally agents are split into separate lists so that each group's index counts
        // only its own members.
        List<SimPlayerAgent> eddies = characters.Where(c => c.agentType == SimAgentTypes.Eddie).Select(c => c).ToList();
        for (int i = 0; i < eddies.Count; i++)
        {
            payload.Add("gameData_eddieId" + i + "_ecosSaved", eddies[i].primaryCharacterDefinition.id);
            payload.Add("gameData_eddieName" + i + "_ecosSaved", eddies[i].primaryCharacterDefinition.name);
            payload.Add("gameData_eddieHealth" + i + "_ecosSaved", eddies[i].CurrentHealthPointPercent);
            payload.Add("gameData_eddieLevel" + i + "_ecosSaved", eddies[i].primaryCharacterDefinition.level);
            payload.Add("gameData_eddieStarLevel" + i + "_ecosSaved", eddies[i].primaryCharacterDefinition.starLevel);
            payload.Add("gameData_eddieClass" + i + "_ecosSaved", eddies[i].primaryCharacterDefinition.classType);
        }

        List<SimPlayerAgent> allies = characters.Where(c => c.agentType == SimAgentTypes.Ally).Select(c => c).ToList();
        for (int i = 0; i < allies.Count; i++)
        {
            payload.Add("gameData_allyId" + i + "_ecosSaved", allies[i].primaryCharacterDefinition.id);
            payload.Add("gameData_allyName" + i + "_ecosSaved", allies[i].primaryCharacterDefinition.name);
            payload.Add("gameData_allyHealth" + i + "_ecosSaved", allies[i].CurrentHealthPointPercent);
            payload.Add("gameData_allyLevel" + i + "_ecosSaved", allies[i].primaryCharacterDefinition.level);
            payload.Add("gameData_allyStarLevel" + i + "_ecosSaved", allies[i].primaryCharacterDefinition.starLevel);
            payload.Add("gameData_allyClass" + i + "_ecosSaved", allies[i].primaryCharacterDefinition.classType);
        }
    }

    private void OnStoryEnd(object sender, OnStoryEnd args)
    {
        // Loot is reported only when the story end carries a server response; otherwise nothing is
        // tracked.
        var resp = args.resp;
        if (resp != null)
        {
            TrackEconomyEvent(resp.endResponse.lootOutput, "match.end");
        }
    }

    private void OnGameplayComplete(object sender, OnGameplayComplete args)
    {
        // Starting XP is taken from the normal match start info unless the APVP match manager
        // exists and has APVP enabled, in which case the APVP start info replaces it.
        Dictionary<long, int> startCharacterXps = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.startCharacterXps;
        if (Singleton<APVPMatchManager>.Exists && Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
        {
            startCharacterXps = BlackcombOnlineManager.Instance.Client.APVPClient.APVPMatchStartInfo.startCharacterXps;
        }

        foreach (var kvp in startCharacterXps)
        {
            // Each character that started the match is looked up in the current inventory by
            // instance id, so its level after the match can be compared with the XP it started
            // with.
            ItemInstanceDTO item = InventoryTools.GetAllCharacters().Find( x => x.id == kvp.Key );
            if (item == null)
            {
                GARLETORDebug.LogError(string.Format("Character with id {0} is not found in ending inventory after match.", kvp.Key));
                continue;
            }

            SimTunableObject tuning;
            if (GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Characters).TryGetValue((int)item.itemDef_id, out tuning))
            {
                SimCharacterDefinition charDef = tuning as SimCharacterDefinition;

                if (charDef != null && item != null)
                {
                    Dictionary<int, SimTunableObject> levels = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.CharacterRankData);
                    // The growth curve is chosen by the character's star level, and the indexer
                    // throws if no rank data exists for that star level.
                    SimGrowthCurveDefinition leveling = levels[charDef.starLevel] as SimGrowthCurveDefinition;

                    int startExp = kvp.Value;
                    // The level is capped at the curve length so it cannot index past the end of
                    // the table. For example, level 12 against a 10-entry curve reads Data[9],
                    // while level 5 reads Data[4].
                    int clampedLevel = Math.Min(item.level, leveling.Data.Length);
                    // If the starting XP was below the threshold stored for the current level, a
                    // level-up event is sent. For example, starting at 900 XP with Data[4] = 1000
                    // for a level 5 character sends the event.
                    if (startExp < leveling.Data[clampedLevel - 1])
                    {
                        //stared from before threshold lvl up, then the character must have leveled up
                        Singleton<EventBus>.Instance.Send<CharacterEvent>(new CharacterLevelUpEvent(item));
                    }
                }
            }
            else
            {
                GARLETORDebug.LogError(string.Format("Character with definition id {0} is not found in tunable object when fetch by character inventory Id {1}.", item.id, item.itemDef_id));
            }
        }
    }

    private void OnPlayerLevelUp(object sender, OnPlayerLevelUp args)
    {
        blackcomb.common.services.players.BlackcombPlayerDTO player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
        // The previous level is taken as one below the player's current level, so a player now at
        // level 8 is reported as having been at level 7.
        var eventParams = new Dictionary<string, object>
        {
            {"gameData_previousPlayerLevel_ecosSaved", player.level - 1},
        };

        TrackEvent("ingame.action.user_level_up", 0, string.Empty, eventParams);
    }

    private void OnRedeemCodeSuccess(object sender, OnRedeemCodeSuccess args)
    {
        string source = args.source;
        string redeemCode = args.redeemCode;

        // The event is sent only when both the source and the code are non-empty; otherwise the
        // redemption is not tracked.
        if (!String.IsNullOrEmpty(source) && !String.IsNullOrEmpty(redeemCode))
        {
            var eventParams = new Dictionary<string, object>
            {
                {"gameData_async_referralSource_ecosSaved", source},
                {"gameData_redeemCode_ecosSaved", redeemCode},
            };

            TrackEvent("ecosystem_user_redeeming_code", 0, string.Empty, eventParams);
        }
    }

    private void OnDailyReward(object sender, OnDailyReward args)
    {
        // The event value is the day count plus one, so a consecutiveDays value of 0 is reported
        // as 1.
        int numConsecutiveLogins = args.consecutiveDays + 1;
        ItemTxResponse.TxOutputDTO[] rewards = args.txOutputs;

        if (rewards != null && rewards.Length > 0)
        {
            // Only the first item delta of the first output is reported, and the action text is
            // built from it. For example, 5 of an item named Coin gives "5x Coin".
            int itemQuantity = rewards[0].txInstanceOutputs[0].itemDeltas[0].quantityDelta;
            long itemDef_id = rewards[0].txInstanceOutputs[0].itemDeltas[0].itemDef_id;
            string itemName = GetTypeNameFromItemDefId(itemDef_id);

            string playerAction = itemQuantity + "x " + itemName;
            TrackEvent("ecosystem_user_daily_reward", numConsecutiveLogins, playerAction, null);
            // The same reward is also sent as a loot-gained event under the daily reward source,
            // so a single reward produces two analytics calls.
            TrackLootGainedEvent(itemDef_id, itemQuantity, "ecosystem.daily_reward");
        }
    }

    private void OnSocialEvent(object sender, OnSocialEvent args)
    {
        SocialEventType type = args.type;
        // The enum value's name is used as the action text, so each social event type becomes its
        // own action.
        TrackEvent("ecosystem.social", 0, type.ToString(), null);
    }

    private void OnScreenViewedEvent(object sender, OnScreenViewedEvent args)
    {
        string screenName = args.screen;
        if (!String.IsNullOrEmpty(screenName))
        {
            TrackEvent("ecosystem.ui_navigation", 0, screenName, null);
        }
    }

    private void TrackTrooperRental(string gameMode)
    {
        // One rental event is sent for every rented trooper in the current match client.
        foreach (int itemInstanceId in BlackcombOnlineManager.Instance.Client.MatchClient.trooperRentals.Keys)
        {
            UserInfo renter = BlackcombOnlineManager.Instance.Client.MatchClient.trooperRentals[itemInstanceId];
            string renterId = renter.id.ToString();

            BlackcombRemoteCharacter remoteCharacter = RemoteInventoryTools.ExtractRemoteCharacter(renter);
            int remoteCharacterDefId = Convert.ToInt32(remoteCharacter.characterData.ItemDef_Id);
            int remoteCharacterLevel = remoteCharacter.characterData.Level;
            SimCharacterDefinition lerpDef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, remoteCharacterDefId) as SimCharacterDefinition;
            // A definition is built from the base tuning entry at the renter's character level, so
            // the reported id, star level and level describe the rented copy rather than the
            // default definition.
            SimCharacterDefinition characterDef = new SimCharacterDefinition(lerpDef, remoteCharacterLevel);

            var eventParams = new Dictionary<string, object>
            {
                {"gameData_renterId_ecosSaved", renterId},
                {"gameData_characterDefinitionId_ecosSaved", characterDef.id},
                {"gameData_starLevel_ecosSaved", characterDef.starLevel},
                {"gameData_characterLevel_ecosSaved", characterDef.level},
                {"gameData_gameModeId_ecosSaved", gameMode},
            };
            TrackEvent("ecosystem_trooper_rental_gameplay_started", 0, characterDef.name, eventParams);
        }
    }

    #region Daily/MC challenge

    private void OnDailyChallengeCompleted(blackcomb.common.services.dailyChallenges.DailyChallengeDto challenge)
    {
        string eventName = "challenge_completion";
        // The dedup key joins the login user id and the challenge id. Challenges already in the
        // saved set are skipped, so each user reports a given challenge completion at most once.
        HashSet<string> completedChallenges = analyticsData.savedData.dailyChallengesCompleted;

        if (challenge != null && !completedChallenges.Contains(BlackcombOnlineManager.Instance.LoginUserId + challenge.Id))
        {
            completedChallenges.Add(BlackcombOnlineManager.Instance.LoginUserId + challenge.Id);
            var eventParams = new Dictionary<string, object>
            {
                {"gameData_challengeName_ecosSaved", eventName},
                {"gameData_challengeType_ecosSaved", "daily"},
                {"gameData_challengeId_ecosSaved", challenge.Id},
            };

            SimDailyChallengesDefinition challengeSimDef;
            // The challenge payload is parsed from its JSON text into a definition, which supplies
            // the localized description and the goal value substituted into its "goal"
            // placeholder.
            JSON.MakeInto(JSON.Load(challenge.Challenge), out challengeSimDef);
            string description = TalviNia.LocManager.Instance.GetSubstitutedEnglishString(challengeSimDef.locDescription, new string[] { "goal" }, new object[] { challengeSimDef.challengeGoal }, true);

            TrackEvent("challenge_completion", 0, description, eventParams);
        }
    }

    private void OnDailyChallengeRewarded(blackcomb.common.services.dailyChallenges.DailyChallengeDto challenge)
    {
        string eventName = "challenge_completion_reward_collection";
        // This uses a separate saved set from completions, so a challenge's completion and its
        // reward collection are each reported once and independently.
        HashSet<string> rewardCollections = analyticsData.savedData.dailyChallengesClaimed;

        if (challenge != null && !rewardCollections.Contains(BlackcombOnlineManager.Instance.LoginUserId + challenge.Id))
        {
            rewardCollections.Add(BlackcombOnlineManager.Instance.LoginUserId + challenge.Id);
            var eventParams = new Dictionary<string, object>
            {
                {"gameData_challengeName_ecosSaved", eventName},
                {"gameData_challengeType_ecosSaved", "daily"},
            };

            SimDailyChallengesDefinition challengeSimDef;
            JSON.MakeInto(JSON.Load(challenge.Challenge), out challengeSimDef);
            string description = TalviNia.LocManager.Instance.GetSubstitutedEnglishString(challengeSimDef.locDescription, new string[] { "goal" }, new object[] { challengeSimDef.challengeGoal }, true);

            TrackEvent("challenge_completion_reward_collection", 0, description, eventParams);
        }
    }

    private void OnMissionChallengeCompleted(blackcomb.common.services.missionChallenge.MissionChallengeDto challenge)
    {
        string eventName = "challenge_completion";
        // Works like the daily completion handler but uses the mission sets and the
        // "multichallenge" type.
        HashSet<string> completedChallenges = analyticsData.savedData.missionChallengesCompleted;

        if (challenge != null && !completedChallenges.Contains(BlackcombOnlineManager.Instance.LoginUserId + challenge.Id))
        {
            completedChallenges.Add(BlackcombOnlineManager.Instance.LoginUserId + challenge.Id);
            var eventParams = new Dictionary<string, object>
            {
                {"gameData_challengeName_ecosSaved", eventName},
                {"gameData_challengeType_ecosSaved", "multichallenge"},
                {"gameData_challengeId_ecosSaved", challenge.Id},
            };

            SimMissionChallengesDefinition challengeSimDef;
            JSON.MakeInto(JSON.Load(challenge.Challenge), out challengeSimDef);
            string description = TalviNia.LocManager.Instance.GetSubstitutedEnglishString(challengeSimDef.locDescription, new string[] { "goal" }, new object[] { challengeSimDef.challengeGoal }, true);

            TrackEvent("challenge_completion", 0, description, eventParams);
        }
    }

    private void OnMissionChallengeRewarded(blackcomb.common.services.missionChallenge.MissionChallengeDto challenge)
    {
        string eventName = "challenge_completion_reward_collection";
        // The mission claim set keeps reward collections apart from mission completions, using the
        // same user-plus-id key.
        HashSet<string> rewardCollections = analyticsData.savedData.missionChallengesClaimed;

        if (challenge != null && !rewardCollections.Contains(BlackcombOnlineManager.Instance.LoginUserId + challenge.Id))
        {
            rewardCollections.Add(BlackcombOnlineManager.Instance.LoginUserId + challenge.Id);
            var eventParams = new Dictionary<string, object>
            {
                {"gameData_challengeName_ecosSaved", eventName},
                {"gameData_challengeType_ecosSaved", "multichallenge"},
            };

            SimMissionChallengesDefinition challengeSimDef;
            JSON.MakeInto(JSON.Load(challenge.Challenge), out challengeSimDef);
            string description = TalviNia.LocManager.Instance.GetSubstitutedEnglishString(challengeSimDef.locDescription, new string[] { "goal" }, new object[] { challengeSimDef.challengeGoal }, true);

            TrackEvent("challenge_completion_reward_collection", 0, description, eventParams);
        }
    }
    #endregion

    private void OnPurchaseCompleted(object sender, OnPurchaseCompleted args)
    {
        Transaction t = args.t;
        // Only a successful purchase with a positive price counts as real-money spend; its USD
        // price is added to the saved lifetime spend before the purchase events are sent.
        if (t.result == "OK" && t.price > 0)
        {
            analyticsData.savedData.lifetimeSpend += t.purchaseResult.priceInUSD;

            RealMoneyPurchase(t.sku, t.purchaseResult.priceInUSD, t.currency);
            TrackRealMoneyEconomyEvent(t.item);

            if (!String.IsNullOrEmpty(t.receipt))
            {
                // The receipt is decoded as a JSON object, and the tracker call below runs only
                // when the receipt has both Signature and Store entries.
                Dictionary<string, object> obj = MiniJSON.jsonDecode(t.receipt) as Dictionary<string, object>;
                if (obj != null && obj.ContainsKey("Signature") && obj.ContainsKey("Store"))
                {
                    string signature = obj["Signature"] as string;
                    string source = obj["Store"] as string;

                    // Call Kochava Purchase Event
                    AndroidJavaObject kochava = new AndroidJavaObject("com.kochava.base.Tracker");
                    // The price is scaled by one million and truncated to a long, so a price of
                    // 2.5 is sent as 2500000.
                    kochava.CallStatic("event", t.sku, (long)(t.price*1000000), t.purchaseResult.currencyType, source, signature);
                }
            }

            // Queued events are flushed right after a real-money purchase rather than waiting for
            // the normal send.
            FlushEvents();
        }
        else if (t.sku.StartsWith(BlackcombGameClientConstants.SKU_CHEAT_GEM_PACK) || t.sku.StartsWith(BlackcombGameClientConstants.SKU_RANDOM_GEM_PACK))
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>();
            int gemsReceived = 0;
            if (t.itemTxOutput != null)
            {
                foreach (var itemTx in t.itemTxOutput.txInstanceOutputs)
                {
                    foreach (var itemDelta in itemTx.itemDeltas)
                    {
                        // Assignment rather than addition means the last matching delta wins, and
                        // zero is reported when there is no output or no delta matches.
                        if (itemDelta.itemDef_id == 3003)
                        {
                            gemsReceived = itemDelta.quantityDelta;
                        }
                    }
                }

            }

            eventParams["gemQuantity_ecosSaved"] = gemsReceived;
            eventParams["gameData_skuNumber_ecosSaved"] = t.sku;
            eventParams["total_price"] = "0.00";
            TrackEvent("user_purchased_gems", gemsReceived, "gem_purchase", eventParams);
        }
    }

    private void OnFyberVideoCompleted(TalviNia.Store.Ads.AdFlowResult result)
    {
        // The ad result code's name is passed as the action text of the ad-completed event.
        TrackEvent(BlackcombGameClientConstants.AdAnalyticsEventType.AD_COMPLETED, 0, result.code.ToString(), null);
    }
}
