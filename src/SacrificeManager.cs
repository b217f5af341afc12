/*
 * Runs a sacrifice flow. It checks player level and inventory overflow before entry, sends a
 * sacrifice request keyed by a hash of the chosen item ids, and keeps the returned sacrifice and
 * vortex loot until each is claimed. Hashes kept in player prefs let CheckUnclaimedLoot ask the
 * server for loot that is still pending. While a sacrifice request is open, Update runs a
 * countdown and shows a reset-app popup if no answer arrives first. The tier helpers read tunable
 * tables chosen by versions in SacrificeData, so UpdateSacrificeData, or a successful sacrifice,
 * must run before any of them is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using Lornetro.Events;
using TalviNia;
using TalviNia.Analytics;
using online.client.bootstrap;
using online.common.services.itemtx;
using online.common.services.photon;
using blackcomb.common.services.hash;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;

public class SacrificeManager : Singleton<SacrificeManager>
{
#region Singleton Implementation
    public SacrificeManager() { }

    /// <summary>
    /// Delegates to the generic singleton reset, so any static state held by
    /// Singleton&lt;SacrificeManager&gt; is cleared there rather than in this class.
    /// </summary>
    public static void ResetStaticVariables()
    {
		Singleton<SacrificeManager>.SingletonResetStaticVariables();
    }
#endregion

    /// <summary>
    /// Raised only from the success handler of SacrificeCharacters, after SacrificeData has been
    /// updated and the sacrifice events have been sent.
    /// </summary>
    public event Action OnSacrificeComplete;

    /// <summary>
    /// Assigned only through UpdateSacrificeData. Every tier helper below dereferences it, so it
    /// must be set before they run.
    /// </summary>
    public BlackcombSacrificeDTO SacrificeData { get; private set; }
    /// <summary>
    /// Non-null means loot is waiting to be claimed. It is set from server responses and cleared by
    /// ClaimSacrificeLoot or by a failed unclaimed-loot request.
    /// </summary>
    public LootTableEvaluatorOutput UnclaimedSacrificeLoot { get; private set; }
    public LootTableEvaluatorOutput UnclaimedVortexLoot { get; private set; }
    /// <summary>
    /// Set when CheckUnclaimedLoot finds a pending hash. It is cleared only when the server returns
    /// no loot of either kind or the request fails.
    /// </summary>
    public bool IsWaitingForLootCollection { get; private set; }
    public bool IsSacrificeLoot()
    {
        return UnclaimedSacrificeLoot != null;
    }
    public bool IsVortexLoot()
    {
        return UnclaimedVortexLoot != null;
    }

    public bool IsSacrificeEnabled
    {
        get
        {
            bool rt;
            // A remote string variable is parsed as a bool. If parsing fails, rt stays false and
            // the feature reads as disabled. The manager must also exist and be initialized.
            bool.TryParse(LeanplumManager.variables[AuthenticatePhotonClientResponse.StopAllConnections("触", 7876)].valueString, out rt);
            return
                Singleton<LeanplumManager>.Exists &&
                Singleton<LeanplumManager>.Instance.initialized &&
                rt;
        }
    }

    public bool IsSacrificeUnlockPopupSeen
    {
        get
        {
            var val = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr(AuthenticatePhotonClientResponse.StopAllConnections("触", 5030));
            // A missing or different stored marker counts as unseen. The first check made at or
            // above the unlock rank saves the marker and returns false once. Later calls find the
            // marker and return true. Below the rank the result is true and nothing is saved.
            if (string.IsNullOrEmpty(val) || val != AuthenticatePhotonClientResponse.StopAllConnections("触", 8319))
            {
                if (BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level >=
                    SacrificeVars.unlockReqRank)
                {
                    BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 5030),
                        AuthenticatePhotonClientResponse.StopAllConnections("触", 8319));
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Each failure path shows a one-button popup and calls failureTransition, if given, from that
    /// button. onSuccess runs only when both the level check and the overflow check pass.
    /// </summary>
    public void CheckSacrificeRequirements(Action onSuccess, Action failureTransition = null)
    {
        var level = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level;
        if (level < SacrificeVars.unlockReqRank)
        {
            ScreenManager.Instance.PushScreen<GenericPopupThree>(null)
                .FillTemp(
                    LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 7498)),
                    LocManager.Instance.GetSubstitutedLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 7738),
                        new[] { AuthenticatePhotonClientResponse.StopAllConnections("触", 9735) }, new object[] { SacrificeVars.unlockReqRank }),
                    false,
                    LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 5027)),
                    () =>
                    {
                        if (failureTransition != null)
                            failureTransition();
                    }, false);
        }
        else
        {
            // Each count is the number of overflowing items for one item tag. Any nonzero count
            // blocks the sacrifice.
            var charsOverCap = InventoryTools.GetOverflowItemDataProvidersByTag((uint)ItemTags.Character).Count;
            var charsOverCapPC = InventoryTools.GetOverflowItemDataProvidersByTag((uint)ItemTags.CharacterColor).Count;
            var cosOverCap = InventoryTools.GetOverflowItemDataProvidersByTag((uint)ItemTags.Class).Count;
            var cosOverCapP = InventoryTools.GetOverflowItemDataProvidersByTag((uint)ItemTags.ClassProp).Count;
            var isOverCap = charsOverCapPC > 0 || cosOverCap > 0 || charsOverCap > 0 || cosOverCapP > 0;

            if (isOverCap)
            {
                var label = string.Empty;
                var locStr = string.Empty;
                var count = 0;
                // Only one category is reported, in this order: characters, character colors,
                // classes, class props. For example, counts of 0, 2 and 1 for the first three give
                // a popup about 2 character colors.
                if (charsOverCap > 0)
                {
                    label = AuthenticatePhotonClientResponse.StopAllConnections("触", 5224);
                    locStr = AuthenticatePhotonClientResponse.StopAllConnections("触", 5807);
                    count = charsOverCap;
                }
                else if (charsOverCapPC > 0)
                {
                    label = AuthenticatePhotonClientResponse.StopAllConnections("触", 7440);
                    locStr = AuthenticatePhotonClientResponse.StopAllConnections("触", 5878);
                    count = charsOverCapPC;
                }
                else if (cosOverCap > 0)
                {
                    label = AuthenticatePhotonClientResponse.StopAllConnections("触", 5818);
                    locStr = AuthenticatePhotonClientResponse.StopAllConnections("触", 7952);
                    count = cosOverCap;
                }
                else if (cosOverCapP > 0)
                {
                    label = AuthenticatePhotonClientResponse.StopAllConnections("触", 9199);
                    locStr = AuthenticatePhotonClientResponse.StopAllConnections("触", 6524);
                    count = cosOverCapP;
                }

                // The chosen label is a substituted string that receives the overflow count and
                // the localized category name.
                ScreenManager.Instance.PushScreen<GenericPopupThree>(null)
                    .FillTemp(
                        LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 7680)),
                        LocManager.Instance.GetSubstitutedLocString(label,
                            new[] {AuthenticatePhotonClientResponse.StopAllConnections("触", 8952), AuthenticatePhotonClientResponse.StopAllConnections("触", 6537)},
                            new object[] {count, LocManager.Instance.GetLocString(locStr)}),
                        false,
                        LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 9440)),
                        () =>
                        {
                            if (failureTransition != null)
                                failureTransition();
                        }, false);
            }
            else
            {
                // Clears any in-progress flag left by an earlier attempt before the caller starts
                // a new sacrifice.
                IsSacrificeInProgress = false;
                if (onSuccess != null)
                    onSuccess();
            }
        }
    }

    public void UpdateSacrificeData(BlackcombSacrificeDTO data)
    {
        SacrificeData = data;
    }

    /// <summary>
    /// A saved hash is pending when its pref string is non-null, differs from a fixed marker value
    /// and parses as a ulong. If neither hash qualifies, no request is made and all state is left
    /// as it was.
    /// </summary>
    public void CheckUnclaimedLoot()
    {
        ulong sacrificeLootHash = 0;
        ulong vortexLootHash = 0;

        var saveData = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr(AuthenticatePhotonClientResponse.StopAllConnections("触", 5617));
        var saveDataVortex = BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr(AuthenticatePhotonClientResponse.StopAllConnections("触", 6852));

        var sLootCheck = saveData != null && !saveData.Equals(AuthenticatePhotonClientResponse.StopAllConnections("触", 6205)) &&
                        ulong.TryParse(saveData, out sacrificeLootHash);
        var vLootCheck = saveDataVortex != null && !saveDataVortex.Equals(AuthenticatePhotonClientResponse.StopAllConnections("触", 9684)) &&
                        ulong.TryParse(saveDataVortex, out vortexLootHash);
        
        if (sLootCheck || vLootCheck)
        {
            IsWaitingForLootCollection = true;

            // Only the sacrifice hash is sent. It stays 0 when only the vortex entry qualified.
            var req = BlackcombOnlineManager.Instance.Client.InventoryClient.RequestUnclaimedLoot(sacrificeLootHash);
            req.WithSuccessHandler(resp =>
            {
                UnclaimedSacrificeLoot = resp.sacrificeLoot;
                UnclaimedVortexLoot = resp.vortexLoot;

                // The waiting flag stays true while either kind of loot is still unclaimed.
                if (UnclaimedSacrificeLoot == null && UnclaimedVortexLoot == null)
                    IsWaitingForLootCollection = false;

                // For each loot kind the server did not return, a fixed value is written to prefs.
                if (UnclaimedSacrificeLoot == null)
                    BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 7996), AuthenticatePhotonClientResponse.StopAllConnections("触", 7695));
                if (UnclaimedVortexLoot == null)
                    BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 7294), AuthenticatePhotonClientResponse.StopAllConnections("触", 5206));
            }).WithFailureHandler((x, y, z) =>
            {
                // A failed lookup drops both loot records and the waiting flag. Returning true
                // marks the failure as handled.
                UnclaimedSacrificeLoot = null;
                UnclaimedVortexLoot = null;
                IsWaitingForLootCollection = false;
                return true;
            }).Execute(120f);
        }
    }

    /// <summary>
    /// Drops the in-memory sacrifice loot and writes a fixed value to prefs.
    /// IsWaitingForLootCollection is not changed here.
    /// </summary>
    public void ClaimSacrificeLoot()
    {
        UnclaimedSacrificeLoot = null;
        BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 8391), 
            AuthenticatePhotonClientResponse.StopAllConnections("触", 7145));
    }

    public void ClaimVortexLoot()
    {
        UnclaimedVortexLoot = null;
        BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 6372),
            AuthenticatePhotonClientResponse.StopAllConnections("触", 8946));
    }

    /// <summary>
    /// Set true by SacrificeCharacters. It is cleared by CheckSacrificeRequirements on success, by
    /// a non-success server result, or by FlagSacrificeProgress.
    /// </summary>
    public bool IsSacrificeInProgress { get; private set; }
    public void FlagSacrificeProgress(bool inProgress)
    {
        IsSacrificeInProgress = inProgress;
    }

    /// <summary>
    /// Created lazily by the first SacrificeCharacters call. Update relies on that, because it can
    /// only reach its error path after that call has set isWaitingForServerResponse.
    /// </summary>
    DisplayedErrorCodes.DisplayedErrors _dErr;

    bool isWaitingForServerResponse;
    /// <summary>
    /// The countdown Update runs while a request is open. It is reset to
    /// SacrificeVars.resetAfterDuration on each new request.
    /// </summary>
    float timeoutCounter = SacrificeVars.resetAfterDuration;

    #region Sacrificing Characters

    /// <summary>
    /// The caller receives the request and decides when to execute it. The flags and prefs are
    /// written immediately, so the Update countdown starts before the request is sent.
    /// </summary>
    public IServiceRequest<BlackcombSacrificeResponse> SacrificeCharacters(List<ItemInstanceDTO> characters)
    {
        if (_dErr == null)
            _dErr = new DisplayedErrorCodes.DisplayedErrors(AuthenticatePhotonClientResponse.StopAllConnections("触", 5803));

        IsSacrificeInProgress = true;

        isWaitingForServerResponse = true;
        // The ids are joined in list order with commas and hashed with seed 0. For example, ids
        // "a" and "b" hash the string "a,b", while "b","a" gives a different hash. The same hash
        // is stored under two pref keys and sent with the request.
        var sGUID = BlackcombXxHashEx.Hash(string.Join(",", characters.ConvertAll(c => c.id)), 0);
        BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 6655), sGUID);
        BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 8757), sGUID);
        timeoutCounter = SacrificeVars.resetAfterDuration;

        var req = BlackcombOnlineManager.Instance.Client.InventoryClient.SacrificeCharacters(characters, sGUID);
        return req
            .WithSuccessHandler(resp =>
            {
                // Any server answer stops the Update timeout, whatever the result.
                isWaitingForServerResponse = false;

                UnclaimedSacrificeLoot = resp.sacrificeLoot;
                if (UnclaimedSacrificeLoot == null)
                    BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 8470), AuthenticatePhotonClientResponse.StopAllConnections("触", 6148));
                UnclaimedVortexLoot = resp.vortexLoot;
                if (UnclaimedVortexLoot == null)
                    BlackcombOnlineManager.Instance.PlayerPrefs.Save(AuthenticatePhotonClientResponse.StopAllConnections("触", 8075), AuthenticatePhotonClientResponse.StopAllConnections("触", 9164));
                // On the matching result, the new sacrifice data is stored before the events are
                // sent, because they read SacrificeData.rollSequence.
                if (resp.sacrificeResult == AuthenticatePhotonClientResponse.StopAllConnections("触", 9702) ||
                    (resp.vortexResult == AuthenticatePhotonClientResponse.StopAllConnections("触", 9960) && resp.vortexResult == AuthenticatePhotonClientResponse.StopAllConnections("触", 5078)))
                {
                    UpdateSacrificeData(resp.sacrificeData);
                    Singleton<EventBus>.Instance.Send(new SacrificeEvent(characters, BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level, SacrificeData.rollSequence));
                    if (resp.vortexResult == AuthenticatePhotonClientResponse.StopAllConnections("触", 5276))
                        Singleton<EventBus>.Instance.Send(new VortexEvent(BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level, SacrificeData.rollSequence));
                    if (OnSacrificeComplete != null)
                        OnSacrificeComplete();
                }
                else
                {
                    // On a non-success result the progress flag is cleared and input is
                    // re-enabled. The result is mapped to a displayed error code. A result outside
                    // the six known values leaves err empty, and the popup is still shown.
                    IsSacrificeInProgress = false;
                    ScreenManager.Instance.EnableInput();
                    var err = string.Empty;
                    var result = resp.sacrificeResult;
                    if (result == AuthenticatePhotonClientResponse.StopAllConnections("触", 5665))
                        err = _dErr.GetString(DisplayedErrorCodes.DEC.SACR01);
                    else if (result == AuthenticatePhotonClientResponse.StopAllConnections("触", 6694))
                        err = _dErr.GetString(DisplayedErrorCodes.DEC.SACR02);
                    else if (result == AuthenticatePhotonClientResponse.StopAllConnections("触", 9163))
                        err = _dErr.GetString(DisplayedErrorCodes.DEC.SACR03);
                    else if (result == AuthenticatePhotonClientResponse.StopAllConnections("触", 6001))
                        err = _dErr.GetString(DisplayedErrorCodes.DEC.SACR04);
                    else if (result == AuthenticatePhotonClientResponse.StopAllConnections("触", 6220))
                        err = _dErr.GetString(DisplayedErrorCodes.DEC.SACR05);
                    else if (result == AuthenticatePhotonClientResponse.StopAllConnections("触", 6743))
                        err = _dErr.GetString(DisplayedErrorCodes.DEC.SACR06);
                    ScreenManager.Instance.PushScreen<GenericPopupOne>(null).FillWithErrorCode(
                        err,
						AuthenticatePhotonClientResponse.StopAllConnections("触", 5238),
						AuthenticatePhotonClientResponse.StopAllConnections("触", 9385),
                        null
                    );
                }
            })
            .WithFailureHandler((reqInfo, reason, desc) =>
            {
                // On transport failure, screens and overlays are popped and a popup with the
                // SACR07 error is shown. Its button resets the app. IsSacrificeInProgress is not
                // cleared on this path.
                isWaitingForServerResponse = false;
                ScreenManager.Instance.EnableInput();

                BlackcombScreenManager.PopAllScreensAndOverlays();
                Debug.LogError(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("触", 6741), reason.ToString(), desc));
                ScreenManager.Instance.PushScreen<GenericPopupOne>(null).FillWithErrorCode(
                    _dErr.GetString(DisplayedErrorCodes.DEC.SACR07),
					AuthenticatePhotonClientResponse.StopAllConnections("触", 7416),
					AuthenticatePhotonClientResponse.StopAllConnections("触", 6634),
					Utility.GameFlowHelpers.ResetApp);

                return true;
            });
    }
    #endregion

    #region Update

    /// <summary>
    /// While a request is open, each call subtracts the frame time. For example, with 0.05 left and
    /// frames of 0.02, the counter goes to 0.03, 0.01 and -0.01, and the call after that fires the
    /// timeout.
    /// </summary>
    void Update()
    {
        if (isWaitingForServerResponse)
        {
            if (timeoutCounter > 0)
                timeoutCounter -= Time.deltaTime;
            else
            {
                // The timeout path matches the failure handler but uses code SACR08. Clearing
                // isWaitingForServerResponse afterward makes the popup appear only once.
                ScreenManager.Instance.EnableInput();
                BlackcombScreenManager.PopAllScreensAndOverlays();
                Debug.LogError(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("触", 6951), SacrificeVars.resetAfterDuration));
                ScreenManager.Instance.PushScreen<GenericPopupOne>(null).FillWithErrorCode( 
                    _dErr.GetString(DisplayedErrorCodes.DEC.SACR08),
					AuthenticatePhotonClientResponse.StopAllConnections("触", 5852),
					AuthenticatePhotonClientResponse.StopAllConnections("触", 5253),
                    Utility.GameFlowHelpers.ResetApp, false, false);
                isWaitingForServerResponse = false;
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns the tier at index 0 for the current sacrifice data version.
    /// </summary>
    public SimSacrificeTierDefinition GetLowestTier()
    {
        return (SimSacrificeTierDefinition) GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.SacrificeTiers, 0, SacrificeData.sacrificeDataVersion);
    }

    #region Loot Rewards Info Helper Methods

    /// <summary>
    /// A value below the first tier's threshold gets a fixed string. Any other value is mapped to
    /// its tier's loot table, which is then described using a separately looked-up data version.
    /// </summary>
    public string GetLootRewardDescription(int value)
    {
        var rewardTiers = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.SacrificeTiers,
            Singleton<SacrificeManager>.Instance.SacrificeData.sacrificeDataVersion);
		var firstTier = (SimSacrificeTierDefinition)rewardTiers[0];
        if (value < firstTier.sacrificeValue)
            return LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 9680));

        var lootTable = BlackcombInventoryLootHelpers.GetSacrificeTier(GameLoader.DataManager, value,
            Singleton<SacrificeManager>.Instance.SacrificeData.sacrificeDataVersion).lootTable;
		var version = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData(AuthenticatePhotonClientResponse.StopAllConnections("触", 9787));
        var lootDesc = GetLootRewardDescription(lootTable, version);
        return lootDesc;
    }

    /// <summary>
    /// This does not search sub loot tables unfortunately
    /// </summary>
    public string GetLootRewardDescription(string lootTable, int version)
    {
        // When the loot table is not found, the result is an empty string.
        var lootDesc = string.Empty;
        var lNode = GameLoader.DataManager.GetLootTable(lootTable, version);
        var allLootTableEdges = lNode != null ? lNode.GetEdges(version) : null;

        if (lNode != null)
        {
			// i tracks the largest QuantityOverride and starts from the first edge. j starts at 1
			// and can only go down. The scan stops at the first edge that is itself a loot table.
			int j = 1;
			int i = allLootTableEdges[0].QuantityOverride;
			for (var e = 0;
				e < allLootTableEdges.Count && allLootTableEdges[e].LootType != SimLootType.LootTable;
				e++)
            {
                var c = allLootTableEdges[e].QuantityOverride;
                i = c > i ? c : i;
                j = c < j ? c : j;
            }

            // For quantities 1 and 1, i is 1 and the single-item string is chosen. For quantities
            // 3 and 5, i is 5 and j is 1, giving the range string filled with 1 and 5. An i below
            // 1 leaves the result empty.
            if (i == 1)
				lootDesc = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 5555));
            else if (i > 1 && j == i)
				lootDesc = LocManager.Instance.GetSubstitutedLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 7147),
					new[] { AuthenticatePhotonClientResponse.StopAllConnections("触", 6678) }, new object[] { i });
            else if (i > 1 && j < i)
				lootDesc = LocManager.Instance.GetSubstitutedLocString(AuthenticatePhotonClientResponse.StopAllConnections("触", 5001),
					new[] { AuthenticatePhotonClientResponse.StopAllConnections("触", 5420), AuthenticatePhotonClientResponse.StopAllConnections("触", 8835) }, new object[] { j, i });
        }

        return lootDesc;
    }

    #endregion

    /// <summary>
    /// Returns the tier one above the stored vortex tier id, clamped to the last tier. With 4
    /// tiers, an id of 0 gives tiers[1], and an id of 3 gives index 4, which clamps to tiers[3].
    /// </summary>
    public SimVortexTierDefinition GetVortexTier()
    {
        var vTierIndex = SacrificeData.vortexTierId + 1;
        var vTiers = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.VortexTiers, SacrificeData.vortexDataVersion);

        var maxVTIndex = vTiers.Count - 1;

        if (vTierIndex > maxVTIndex)
        {
			return (SimVortexTierDefinition)vTiers[maxVTIndex];
        }

        return (SimVortexTierDefinition)vTiers[vTierIndex];
    }

    #region Tier Getter Utility
    /// <summary>
    /// Walks the tiers in list order and returns the first tier whose sacrificeValue is above
    /// value, along with the tier before it. With thresholds 10, 20 and 30, a value of 15 returns
    /// the 20 tier, prev is the 10 tier and the index is 1. A value of 5 gives a null prev and
    /// index 0.
    /// </summary>
    public SimSacrificeTierDefinition GetSacrificeTierFor(int value, out SimSacrificeTierDefinition prevSacrificeTier,
        out int tierIndex, out int tiersCount)
    {
        var tiers = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.SacrificeTiers,
            SacrificeData.sacrificeDataVersion);
		tierIndex = 0;
        tiersCount = tiers.Count;
        prevSacrificeTier = null;
		for (int i = 0; i < tiersCount; i++)
        {
            var t = tiers[i] as SimSacrificeTierDefinition;
            if (value < t.sacrificeValue)
            {
                tierIndex = i;
                return t;
            }

            prevSacrificeTier = t;
        }

        // No tier exceeds the value, so the index becomes the tier count and the last tier is
        // returned. For example, a value of 35 returns the 30 tier with index 3. An empty list
        // returns null with index 0.
        tierIndex = tiersCount;
        return prevSacrificeTier;
    }
    #endregion
}
