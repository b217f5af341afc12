/*
 * Sends AppsFlyer events for paid purchases and for reached levels, driven by EventBus events.
 * Init sets up the SDK and subscribes the two handlers once, guarded by the static _initialized
 * flag. ResetStaticVariables clears that flag, so the next Init subscribes again.
 */
using UnityEngine;
using Lornetro;
using Lornetro.Events;
using TalviNia.Store;
using LornetroOnlineManager = BlackcombOnlineManager;
using System.Collections.Generic;

public class LornetroAppsFlyer {

    private static bool _initialized;

    public static void ResetStaticVariables() {
        _initialized = false;
    }

    public static void Init(string AppId, string AppsFlyerKey) {
        AppsFlyer.init(AppsFlyerKey);
        AppsFlyer.setGCMProjectNumber(LeanplumSDK.Leanplum.LeanplumGcmSenderId);
        AppsFlyer.setAppID("APPSFLYER_APP_ID_PLACEHOLDER");
        // Only the first Init after start or after a reset adds listeners, so repeated Init calls
        // do not register handlers twice.
        if(!_initialized) {
            EventBus.Instance.AddListener<OnPurchaseCompleted>(OnPurchaseCompleted);
            EventBus.Instance.AddListener<OnMatchEnd>(OnMatchEnd);
        }
        _initialized = true;
    }

    private static void OnPurchaseCompleted(object sender, OnPurchaseCompleted args) {
        // Ignores purchases that arrive after ResetStaticVariables and before the next Init.
        if (!_initialized) {
            return;
        }
        Transaction t = args.t;
        // Only completed purchases with a positive price are reported, which leaves out failed and
        // free transactions.
        if (t.result == "purchased" && t.price > 0.0f) {
            AppsFlyer.setCurrencyCode(t.purchaseResult.currencyType);

            Dictionary<string, string> eventDictionary = new Dictionary<string, string>();
            eventDictionary.Add(AppsFlyerConsts.AF_CURRENCY, t.currency);
            eventDictionary.Add(AppsFlyerConsts.AF_REVENUE, t.price.ToString());
            eventDictionary.Add(AppsFlyerConsts.AF_CONTENT, "SKU_PURCHASED");
            eventDictionary.Add(AppsFlyerConsts.AF_CONTENT_ID, t.sku);

            AppsFlyer.trackRichEvent(AppsFlyerConsts.AF_PURCHASE, eventDictionary);
        }
    }

    private static void OnMatchEnd(object sender, OnMatchEnd args) {
        // Gets the active quest by using the player's active quest id as an index into the list of
        // all quest definitions.
        SimQuestDefinition currentQuest = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest)[(int)LornetroOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value] as SimQuestDefinition;
        // Quests with ids above 90000007 send no event.
        if (currentQuest != null && currentQuest.id <= 90000007) {  // Match Factory Quest Ids are 90,000,000 + number
            // Counts levels from one, so a quest whose id equals questBaseValue is reported as
            // level 1 and the next id as level 2.
            int levelNumber = currentQuest.id - SimDataDefinition.questBaseValue + 1;
            Dictionary<string, string> eventDictionary = new Dictionary<string, string>();
            eventDictionary.Add("level_number", levelNumber.ToString());
            AppsFlyer.trackRichEvent("level_reached", eventDictionary);
        }
    }
}
