/*
 * Builds analytics events from game, store and log callbacks and forwards them to
 * analyticsProvider. Nearly every event passes through TrackEvent, which first calls
 * AddCommonEventParameters to merge currency balances, player level, XP, energy and last-played
 * context into the payload. It hands the event on only when analyticsProvider is non-null. The
 * balance and player getters turn a thrown exception into -1, and AddCommonEventParameters reads
 * -1 as "leave this key out". HandleLog cuts each error or exception trace down to its function
 * paths, hashes that with MD5, and uses the shared exceptions collection so each distinct message
 * and path pair is reported once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class BlackcombAnalytics : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Sends a bare event with value 0, empty info and a null payload. TrackEvent swaps the null
    /// for a new dictionary that holds only the common parameters.
    /// </summary>
    void OnFyberVideoStarted() {
        TrackEvent (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6355), 0, string.Empty, null);
    }

    /// <summary>
    /// The sender and args are ignored, so every news request produces the same event with only the
    /// common parameters.
    /// </summary>
    void OnNewsEvent (object sender, Lornetro.Events.OnNewsRequestedEvent args) {
        TrackEvent (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9269), 0, string.Empty, null);
    }

    /// <summary>
    /// Like the news handler, this ignores its arguments and sends a fixed event name with the
    /// common parameters only.
    /// </summary>
    void OnSacrificeStartEvent (object sender, Lornetro.Events.OnSacrificeStart args) {
        TrackEvent (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8328), 0, string.Empty, null);
    }

    /// <summary>
    /// Returns early when the item-tx client has no definition for the id, so unknown ids send
    /// nothing. Of the known ids, only those that map to the Fragment loot type are reported,
    /// through OnCollectFragment with a null sender.
    /// </summary>
    private void TrackLootGainedEvent (long itemDefId, long quantity, string collectionSource) {
        var itemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
        var itemDef = itemTxClient.GetItemDef (itemDefId);

        if (itemDef == null) {
            return;
        }

        Lornetro.SimLootType itemLootType = InventoryTools.ItemDefIdToSimLootType (itemDefId);
        if (itemLootType == Lornetro.SimLootType.Fragment) {
            // The quantity of the first instance found for this definition is passed as the
            // running total, alongside the quantity just gained.
            var totalItemInstanceQuantity = InventoryTools.GetAllInstancesByItemDef (itemDefId).FirstOrDefault ();
            this.OnCollectFragment (null, new Lornetro.Events.CollectFragmentEvent (itemDefId, collectionSource, quantity, totalItemInstanceQuantity.quantity));
        }
    }

    /// <summary>
    /// A null loot sends nothing. Otherwise one summary event carries the gold, premium, social and
    /// APVPCoin quantities plus the source, and then one event follows for each entry in
    /// loot.Items. For example, loot with three items gives four TrackEvent calls. Quest id and
    /// name are added only when a quest is given and IsRegularDungeon accepts it.
    /// </summary>
    private void TrackEconomyEvent (blackcomb.common.services.loot.LootTableEvaluatorOutput loot, string source, Lornetro.SimQuestDefinition quest = null) {
        if (loot != null) {
            Dictionary<string, object> payload = new Dictionary<string, object> ();
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8993)] = loot.Gold.Quantity;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8707)] = loot.Premium.Quantity;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8636)] = loot.Social.Quantity;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7655)] = loot.APVPCoin.Quantity;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8777)] = source;

            if (quest != null && blackcomb.common.services.quest.BlackcombQuestValidator.IsRegularDungeon (quest)) {
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6125)] = quest.id;
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8698)] = quest.name;
            }

            TrackEvent (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8502), 0, source, payload);

            foreach (var item in loot.Items) {
                // A new dictionary is needed for each item because TrackEvent writes the common
                // parameters into the dictionary it receives. Reusing the earlier one would carry
                // the summary keys and those added entries into every item event.
                payload = new Dictionary<string, object> ();
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5196)] = item.Type.ToString ();
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6187)] = item.ReferenceID;
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5104)] = source;
                if (quest != null && blackcomb.common.services.quest.BlackcombQuestValidator.IsRegularDungeon (quest)) {
                    payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7177)] = quest.id;
                    payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7865)] = quest.name;
                }

                TrackEvent (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9395), 0, source, payload);
            }
        }
    }

    /// <summary>
    /// A null item sends nothing. The payload snapshots the sku, quantity, gold, stamina including
    /// generators, the count from GetAllEddiesCountWithOverflow, character count and player level
    /// at purchase time. The event name and its info string are both fixed strings.
    /// </summary>
    private void TrackRealMoneyEconomyEvent (TalviNia.Store.PurchaseItem item) {
        if (item != null) {
            var payload = new Dictionary<string, object> ();
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6824)] = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5895);
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6833)] = item.sku;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5502)] = item.quantity;

            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7295)] = InventoryTools.GetGoldQuantity ();
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5604)] = InventoryTools.GetStaminaQuantityWithGenerators ();
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9784)] = InventoryTools.GetAllEddiesCountWithOverflow (GameLoader.DataManager);
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9148)] = InventoryTools.GetCharacterCount ();

            var player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6924)] = player.level;

            // Last-played context is added only when analyticsData and its savedData both exist.
            // AddCommonEventParameters later writes its own last-played entries under the keys it
            // uses.
            if (analyticsData != null && analyticsData.savedData != null) {
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9337)] = analyticsData.savedData.lastPlayedDifficulty;
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8247)] = analyticsData.savedData.lastPlayedWorldName;
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6631)] = analyticsData.savedData.lastPlayedWorldNumber;
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8277)] = analyticsData.savedData.lastPlayedLocationName;
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7568)] = analyticsData.savedData.lastPlayedLocationNumber;
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5523)] = analyticsData.savedData.lastPlayedQuestName;
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5287)] = analyticsData.savedData.lastPlayedQuestNumber;
            }

            TrackEvent (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6681), 0, online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7573), payload);
        }
    }

    /// <summary>
    /// Starts from GetEconomyEventPayload and adds the source, which defaults to "N/A". The event
    /// value is the outChangeQuantity of the first item-tx parameter with a negative change, so it
    /// is negative or 0. The info is the type name of that parameter's in_ItemDef_id.
    /// </summary>
    private void TrackEconomyEvent (TalviNia.Store.PurchaseItem item, string source = "N/A") {
        if (item != null) {
            var payload = GetEconomyEventPayload (item);
            var itemTxParams = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemTxParamsFromItemTxId (item.itemTx_id);

            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6032)] = source;

            double value = 0;
            string eventValueInfo = string.Empty;
            // The Where query is deferred, so Count and First below each enumerate itemTxParams
            // again.
            var itemTxChangeNegative = itemTxParams.Where ((itemTx) => {
                return itemTx.outChangeQuantity < 0;
            });


            // With no negative change the event goes out with value 0 and empty info. For example,
            // parameters with changes +1 and -50 give value -50 and the type name of the -50
            // entry's definition.
            if (itemTxChangeNegative != null && itemTxChangeNegative.Count () > 0) {
                var itemTx = itemTxChangeNegative.First ();
                value = itemTx.outChangeQuantity;
                eventValueInfo = GetTypeNameFromItemDefId (itemTx.in_ItemDef_id);
            }

            TrackEvent (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5489), value, eventValueInfo, payload);
        }
    }

    /// <summary>
    /// Walks the purchase's item-tx parameters. Id 3002 is the definition GetSoftCurrencyBalance
    /// reads and 3003 the one GetHardCurrencyBalance reads, and each writes its change under its
    /// own key. Any other id writes its data type, and for fragments its id, under fixed keys. When
    /// several such parameters exist, the last one with a definition wins. The sku is added after
    /// the loop.
    /// </summary>
    private Dictionary<string, object> GetEconomyEventPayload (TalviNia.Store.PurchaseItem item) {
        Dictionary<string, object> payload = new Dictionary<string, object> ();

        var itemTxParams = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemTxParamsFromItemTxId (item.itemTx_id);
        foreach (var itemTx in itemTxParams) {
            if (itemTx.in_ItemDef_id == 3002) {
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7431)] = itemTx.outChangeQuantity;
            } else if (itemTx.in_ItemDef_id == 3003) {
                payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7385)] = itemTx.outChangeQuantity;
            } else {
                // The id is cast to int for the DataManager lookup. Ids with no sim definition add
                // nothing.
                var itemDef = GameLoader.DataManager.GetDatabaseSimItemDefinition ((int)itemTx.in_ItemDef_id);
                if (itemDef != null) {
                    payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7208)] = itemDef.dataType;

                    if (itemDef.dataType == Lornetro.SimDataTypes.Fragments) {
                        payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7903)] = itemTx.in_ItemDef_id;
                    }
                }
            }
        }

        payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7739)] = item.sku;

        return payload;
    }

    /// <summary>
    /// The sku is stored under two keys and also passed as the event info. priceInUSD is both a
    /// payload entry and the numeric event value.
    /// </summary>
    private void RealMoneyPurchase (string sku, float priceInUSD, string currencyType) {
        IDictionary<string, object> parameters = new Dictionary<string, object> {
            { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5700), sku },
            { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5929), sku },
            { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7388), priceInUSD },
            { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5855), currencyType },
        };

        TrackEvent (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7109), priceInUSD, sku, parameters);
    }

    /// <summary>
    /// Each balance getter follows the same contract: the first instance's quantity, 0 when no
    /// instance exists, and -1 when anything throws. AddCommonEventParameters depends on that -1
    /// sentinel to skip the key.
    /// </summary>
    private int GetHardCurrencyBalance () {
        int balance = 0;
        try {
            var itemInst = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId (3003);
            if (itemInst != null) {
                balance = itemInst.quantity;
            }
        } catch {
            balance = -1;
        }

        return balance;
    }

    /// <summary>
    /// The soft-currency definition 3002 matches the id GetEconomyEventPayload handles specially.
    /// </summary>
    private int GetSoftCurrencyBalance () {
        int balance = 0;
        try {
            var itemInst = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId (3002);
            if (itemInst != null) {
                balance = itemInst.quantity;
            }
        } catch {
            balance = -1;
        }

        return balance;
    }

    private int GetSocialCurrencyBalance () {
        int balance = 0;
        try {
            var itemInst = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId (3004);
            if (itemInst != null) {
                balance = itemInst.quantity;
            }
        } catch {
            balance = -1;
        }

        return balance;
    }

    /// <summary>
    /// Same contract as the other balance getters, except a failure also logs the exception's stack
    /// trace after a fixed prefix string before returning -1.
    /// </summary>
    private int GetPVPCurrencyBalance () {
        int balance = 0;
        try {
            var itemInst = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId (3007);
            if (itemInst != null) {
                balance = itemInst.quantity;
            }
        } catch (Exception e) {
            GARLETORDebug.LogError (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7811) + e.StackTrace);
            balance = -1;
        }

        return balance;
    }

    /// <summary>
    /// Reads definition 3000, the same one GetPlayerEnergy reads. Here a missing instance yields 0.
    /// </summary>
    private int GetStaminaBalance () {
        int balance = 0;
        try {
            var itemInst = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId (3000);
            if (itemInst != null) {
                balance = itemInst.quantity;
            }
        } catch {
            balance = -1;
        }

        return balance;
    }

    /// <summary>
    /// Reads definition 3005. Like GetPVPCurrencyBalance, it logs the stack trace on failure and
    /// returns -1.
    /// </summary>
    private int GetPVPStaminaBalance () {
        int balance = 0;
        try {
            var itemInst = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId (3005);
            if (itemInst != null) {
                balance = itemInst.quantity;
            }
        } catch (Exception e) {
            GARLETORDebug.LogError (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6273) + e.StackTrace);
            balance = -1;
        }

        return balance;
    }

    /// <summary>
    /// Any failure reaching the player, such as a null client or player, becomes -1. The level is
    /// cast to int.
    /// </summary>
    private int GetPlayerLevel () {
        int level = 0;
        try {
            level = (int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level;
        } catch {
            level = -1;
        }

        return level;
    }

    /// <summary>
    /// Returns -1 when the player chain throws, so the XP key is dropped from the common
    /// parameters.
    /// </summary>
    private int GetPlayerXP () {
        int xp = 0;
        try {
            xp = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.experience;
        } catch {
            xp = -1;
        }

        return xp;
    }

    /// <summary>
    /// Reads definition 3000 like GetStaminaBalance but has no null check. When no instance exists,
    /// the dereference throws and is caught, giving -1 instead of 0, so the energy key is omitted
    /// while the stamina key reports 0.
    /// </summary>
    private int GetPlayerEnergy () {
        int energy = 0;
        try {
            var itemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
            var staminaInst = itemTxClient.GetFirstItemInstanceFromItemDefId (3000);
            energy = staminaInst.quantity;
        } catch {
            energy = -1;
        }

        return energy;
    }

    /// <summary>
    /// Returns a fixed default string unless Facebook reports logged in and supplies auth data. In
    /// that case the auth data's id is returned.
    /// </summary>
    private string GetFacebookId () {
        string DefaultUserId = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9101);
        if (BentoSocial.IsLoggedIn (BentoSocial.WrapperType.Facebook)) {
            AuthData authData = BentoSocial.GetAuthData (BentoSocial.WrapperType.Facebook);
            if (authData != null) {
                DefaultUserId = authData.id;
            }
        }

        return DefaultUserId;
    }

    /// <summary>
    /// The login email replaces the fixed default only when the account is linked with the
    /// RoadhouseSocial wrapper.
    /// </summary>
    private string GetUserEmail () {
        string StringUserEmail = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8927);
        if (GameAccountManager.Instance.IsLinkedWithWrapper (BentoSocial.WrapperType.RoadhouseSocial)) {
            StringUserEmail = GameAccountManager.Instance.LoginUserEmail;
        }
        return StringUserEmail;
    }

    /// <summary>
    /// The payload is passed by ref so a null can be replaced with a new dictionary that the caller
    /// then holds. Entries are set by indexer, so existing keys with the same names are overwritten
    /// rather than throwing. Each getter result below zero is skipped, so failed lookups leave
    /// their keys absent instead of sending -1.
    /// </summary>
    private void AddCommonEventParameters (ref IDictionary<string, object> payload) {
        if (payload == null) {
            payload = new Dictionary<string, object> ();
        }

        var hardCurrencyBalance = GetHardCurrencyBalance ();
        if (hardCurrencyBalance >= 0) {
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5319)] = hardCurrencyBalance;
        }
        var softCurrencyBalance = GetSoftCurrencyBalance ();
        if (softCurrencyBalance >= 0) {
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8762)] = softCurrencyBalance;
        }

        var socialCurrencyBalance = GetSocialCurrencyBalance ();
        if (socialCurrencyBalance >= 0) {
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9888)] = socialCurrencyBalance;
        }

        var staminaBalance = GetStaminaBalance ();
        if (staminaBalance >= 0) {
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7696)] = staminaBalance;
        }

        var playerLevel = GetPlayerLevel ();
        if (playerLevel >= 0) {
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7494)] = playerLevel;
        }

        var playerXP = GetPlayerXP ();
        if (playerXP >= 0) {
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6904)] = playerXP;
        }

        var playerEnergy = GetPlayerEnergy ();
        if (playerEnergy >= 0) {
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5665)] = playerEnergy;
        }

        // Last-played context is copied only when analyticsData and savedData are both set.
        // Otherwise these keys are simply absent.
        if (analyticsData != null && analyticsData.savedData != null) {
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5843)] = analyticsData.savedData.lastPlayedDifficulty;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5350)] = analyticsData.savedData.lastPlayedWorldName;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9237)] = analyticsData.savedData.lastPlayedWorldNumber;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9100)] = analyticsData.savedData.lastPlayedLocationName;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 8961)] = analyticsData.savedData.lastPlayedLocationNumber;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 6617)] = analyticsData.savedData.lastPlayedQuestName;
            payload [online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9714)] = analyticsData.savedData.lastPlayedQuestNumber;
        }
    }

    /// <summary>
    /// Only Exception and Error log types are handled, and the active scene's name becomes the
    /// event info. The dedup key hashes the message plus the filtered trace. Since the filter drops
    /// everything from the first '(' on each line, traces that differ only in arguments or file
    /// positions count as the same.
    /// </summary>
    private void HandleLog (string logString, string stackTrace, UnityEngine.LogType type) {
        if (type == UnityEngine.LogType.Exception || type == UnityEngine.LogType.Error) {
            string eventName = type == UnityEngine.LogType.Exception ? online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7286) : online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 7702);
            string LevelAtTheTimeOfTheCrash = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;

            var filteredStackTrace = FilterStackTrace (stackTrace);
            var stackTraceHash = GetMd5Hash (logString + filteredStackTrace);
            // The hash is recorded only after TrackEvent returns, so a throw inside tracking
            // leaves it unrecorded and a later identical log is tried again.
            if (!exceptions.Contains (stackTraceHash)) {
                Dictionary<string, object> payload = new Dictionary<string, object> ();
                payload.Add (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9700), logString);
                payload.Add (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9924), filteredStackTrace);
                // The CRC is computed from the raw stack trace, not the filtered one, so it still
                // reflects the detail the filter removes.
                payload.Add (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 5615), online.common.bootstrap.errorreporting.ErrorLog.GenerateStackTraceCrC (stackTrace).ToString ());
                TrackEvent (eventName, 0, LevelAtTheTimeOfTheCrash, payload);
                exceptions.Add (stackTraceHash);
            }
        }
    }

    /// <summary>
    /// Entry point for exceptions caught elsewhere. They are reported as the Exception type and
    /// deduplicated the same way as logged ones.
    /// </summary>
    public void ReportException (string message, string stacktrace) {
        HandleLog (message, stacktrace, UnityEngine.LogType.Exception);
    }

    /// <summary>
    /// Keeps, for each newline-separated line, the trimmed text before its first '(' and joins them
    /// with single spaces. Lines without '(' or with nothing before it are dropped. For example,
    /// "A.B (Int32 x)\nno paren\nC.D ()" becomes "A.B C.D". Null or empty input returns the empty
    /// string.
    /// </summary>
    private string FilterStackTrace (string stackTrace) {
        if (string.IsNullOrEmpty (stackTrace)) {
            return string.Empty;
        }

        var sb = new System.Text.StringBuilder (255);
        var lines = stackTrace.Split (new[] {
            '\n'
        });
        foreach (var line in lines) {
            int pos = line.IndexOf ('(');
            if (pos < 0) {
                continue;
            }

            var functionPath = line.Substring (0, pos).Trim ();
            if (string.IsNullOrEmpty (functionPath)) {
                continue;
            }

            if (sb.Length > 0) {
                sb.Append (' ');
            }

            sb.Append (functionPath);
        }

        string functionPathSequence = sb.ToString ();

        return functionPathSequence;
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the input and appends each of the 16 digest bytes formatted with
    /// the format string from StopAllConnections. A new MD5 provider is created on every call.
    /// </summary>
    private string GetMd5Hash (string input) {
        var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider ();
        var data = md5.ComputeHash (System.Text.Encoding.UTF8.GetBytes (input));
        var result = new System.Text.StringBuilder ();
        for (int i = 0; i < data.Length; i++) {
            result.Append (data [i].ToString (online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections ("", 9015)));
        }

        return result.ToString ();
    }

    #region Backed Abstractions
    /// <summary>
    /// The common parameters are added before the provider check, so the getters run even when no
    /// provider is set. Because the ref is on the local parameter, a null argument is replaced only
    /// here. A non-null dictionary from the caller is filled in place.
    /// </summary>
    private void TrackEvent (string eventName, double value, string info, IDictionary<string, object> parameters) {
        AddCommonEventParameters (ref parameters);

        if (analyticsProvider != null) {
            analyticsProvider.TrackEvent (eventName, value, info, parameters);
        }
    }

    /// <summary>
    /// Passes the attributes through unchanged, with no common parameters added, and does nothing
    /// without a provider.
    /// </summary>
    private void SetUserAttributes (IDictionary<string, object> value) {
        if (analyticsProvider != null) {
            analyticsProvider.SetUserAttributes (value);
        }
    }

    /// <summary>
    /// State changes send a new dictionary holding only the common parameters, with an empty second
    /// argument.
    /// </summary>
    private void AdvanceState (string state) {
        IDictionary<string, object> parameters = new Dictionary<string, object> ();
        AddCommonEventParameters (ref parameters);

        if (analyticsProvider != null) {
            analyticsProvider.AdvanceTo (state, string.Empty, parameters);
        }
    }

    /// <summary>
    /// Forwards to the provider's ForceFlushEvents. Without a provider the call does nothing.
    /// </summary>
    private void ForceFlushEvents () {
        if (analyticsProvider != null) {
            analyticsProvider.ForceFlushEvents ();
        }
    }

    /// <summary>
    /// Forwards to the provider's FlushEvents and is skipped when no provider is set.
    /// </summary>
    private void FlushEvents () {
        if (analyticsProvider != null) {
            analyticsProvider.FlushEvents ();
        }
    }
    #endregion
}
