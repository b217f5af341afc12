/*
 * Manages fragment items: it reads remote configuration for feature gating and fragment id lists,
 * builds placeholder entries for fragments the player has not yet collected, checks claim
 * eligibility and funds, and sends claim and convert requests to the inventory service. Both
 * request methods clear IsRequestInProgress in each handler, turn server result codes into error
 * popups through HandleError, and post an EventBus event on success before calling the caller's
 * callback. HandleError relies on _dErr, which only those two request methods create, so it is
 * reached only after one of them has run. Id lists read from config are built once and then
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using DisplayedErrorCodes;

using TalviNia;
using TalviNia.Analytics;

using Utility;

using common.x.tinyjson;

using online;
using online.common;
using online.client.bootstrap;
using online.common.services.itemtx;

using Lornetro;
using Lornetro.Events;

using blackcomb.common.services.inventory;

public class FragmentsManager : Singleton<FragmentsManager>
{
    public bool IsRequestInProgress { get; private set; }
    public bool IsEnabled
    {
        get
        {
            // The flag is off unless the remote variables are ready and hold a parseable value. A
            // value of "True" or "true" enables it, while "yes", an empty string or a missing
            // variable all fall through to false.
            if (LeanplumManager.Exists && LeanplumManager.Instance.initialized)
            {
                bool result = false;
                ILeanplumVariable FragmentsManagerIsEnabled;
                LeanplumManager.variables.TryGetValue("FragmentsManagerIsEnabled", out FragmentsManagerIsEnabled);
                if (FragmentsManagerIsEnabled != null)
                {
                    if (bool.TryParse(FragmentsManagerIsEnabled.valueString, out result))
                        return result;
                }
            }

            return false;
        }
    }

    private DisplayedErrors _dErr;

    /// <summary>
    /// The three lists below stay null until their getter first runs. After that the getter returns
    /// the same list every time, so later config changes are not picked up.
    /// </summary>
    private List<long> alwaysVisibleFragmentIds;
    private List<long> promotionalFragmentIds;
    private List<long> noLongerAvailableFragmentIds;

    /// <summary>
    /// A single builder is reused by GetFragmentSources, which clears it before each use.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();

    public FragmentsManager()
    {
    }

    /// <summary>
    /// Parses a JSON array of ids from the remote variable into the cached list. The list is cached
    /// even when it ends up empty because the variables were not ready or the value was blank.
    /// </summary>
    private List<long> GetNoLongerAvailableFragmentIds()
    {
        if (noLongerAvailableFragmentIds != null)
            return noLongerAvailableFragmentIds;

        noLongerAvailableFragmentIds = new List<long>();

        if (LeanplumManager.Exists && LeanplumManager.Instance.initialized)
        {
            ILeanplumVariable NoLongerAvailableFragmentIds;
            LeanplumManager.variables.TryGetValue("NoLongerAvailableFragmentIds", out NoLongerAvailableFragmentIds);
            if (NoLongerAvailableFragmentIds != null)
            {
                if (!string.IsNullOrEmpty(NoLongerAvailableFragmentIds.valueString))
                {
                    try
                    {
                        // AddRange runs only after both parse steps succeed. A malformed value
                        // therefore leaves the list empty rather than half filled, and the error
                        // is logged and reported instead of thrown.
                        var json = ConvertEscapeChars.Substitute(NoLongerAvailableFragmentIds.valueString);
                        var data = JSON.Load(json);
                        long[] map;
                        JSON.MakeInto(data, out map);
                        noLongerAvailableFragmentIds.AddRange(map);
                    }
                    catch (Exception e)
                    {
                        GARLETORDebug.LogError("Exception while deserializing JSON");
                        ExceptionMonitor.Report("Bad JSON config data - " + e.ToString(), ExceptionMonitorType.Other);
                    }
                }
            }
        }

        return noLongerAvailableFragmentIds;
    }

    /// <summary>
    /// Uses the same load-once pattern as GetNoLongerAvailableFragmentIds, reading the
    /// "PromotionalFragmentIds" variable. The caller gets the cached list itself, not a copy.
    /// </summary>
    public List<long> GetPromotionalFragmentIds()
    {
        if (promotionalFragmentIds != null)
            return promotionalFragmentIds;

        promotionalFragmentIds = new List<long>();

        if (LeanplumManager.Exists && LeanplumManager.Instance.initialized)
        {
            ILeanplumVariable promotionalFragmentIdsOverride;
            LeanplumManager.variables.TryGetValue("PromotionalFragmentIds", out promotionalFragmentIdsOverride);
            if (promotionalFragmentIdsOverride != null)
            {
                if (!string.IsNullOrEmpty(promotionalFragmentIdsOverride.valueString))
                {
                    try
                    {
                        var json = ConvertEscapeChars.Substitute(promotionalFragmentIdsOverride.valueString);
                        var data = JSON.Load(json);
                        long[] map;
                        JSON.MakeInto(data, out map);
                        promotionalFragmentIds.AddRange(map);
                    }
                    catch (Exception e)
                    {
                        GARLETORDebug.LogError("Exception while deserializing JSON");
                        ExceptionMonitor.Report("Bad JSON config data - " + e.ToString(), ExceptionMonitorType.Other);
                    }
                }
            }
        }

        return promotionalFragmentIds;
    }

    /// <summary>
    /// Collects the ids of every fragment definition flagged alwaysVisible in tuning. The result is
    /// cached after the first call.
    /// </summary>
    public List<long> GetAlwaysVisbleFragmentIds()
    {
        if (alwaysVisibleFragmentIds != null)
            return alwaysVisibleFragmentIds;

        alwaysVisibleFragmentIds = new List<long>();
        Dictionary<int, SimTunableObject> tuning = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Fragments);

        List<int> keys = tuning.Keys.ToList();
        for (var i = 0; i < keys.Count; i++)
        {
            var key = keys[i];
            SimFragmentDefinition currTuning = tuning[key] as SimFragmentDefinition;

            if (currTuning.alwaysVisible)
                alwaysVisibleFragmentIds.Add(currTuning.id);
        }

        return alwaysVisibleFragmentIds;
    }

    /// <summary>
    /// Starts a claim request for the model's item, and IsRequestInProgress stays true until either
    /// handler runs. fromQuantity and claimCost go only into the success event and are not sent
    /// with the request.
    /// </summary>
    public void ClaimItemFromFragments(FragmentViewModel model, long fromQuantity, long claimCost, Action<BlackcombFragmentClaimResponse, FragmentViewModel> onRequestSuccess = null, Action onRequestFailure = null)
    {
        if( _dErr == null)
            _dErr = new DisplayedErrors("FRAG");

        IsRequestInProgress = true;
        BlackcombOnlineManager.Instance.Client.InventoryClient.ClaimItemFromFragments(model.ItemDTO)
            .WithSuccessHandler((BlackcombFragmentClaimResponse resp) => {
            IsRequestInProgress = false;

            // A response can arrive successfully and still carry a failure code. Each listed code
            // shows its own popup, an unlisted code shows nothing, and onRequestFailure runs in
            // every non-success case.
            if (resp.result != BlackcombFragmentClaimResponse.SUCCESS)
            {
                switch (resp.result)
                {
                    case BlackcombFragmentClaimResponse.ITEMSLOTILLEGALQUANTITY:
                        HandleError(DEC.FRAG01, 0, false);
                        break;

                    case BlackcombFragmentClaimResponse.INVENTORYERROR_STARTER_REDEEM_1:
                        HandleError(DEC.FRAG02, 0, false);
                        break;

                    case BlackcombFragmentClaimResponse.INVENTORYERROR_STARTER_REDEEM_2:
                        HandleError(DEC.FRAG03, 0, false);
                        break;

                    case BlackcombFragmentClaimResponse.INVALID_FRAGMENT_CONFIG:
                        HandleError(DEC.FRAG04, 0, false);
                        break;

                    case BlackcombFragmentClaimResponse.INSUFFICIENT_QUANTITY:
                        HandleError(DEC.FRAG05, 0, false);
                        break;
                }

                if (onRequestFailure != null)
                    onRequestFailure();
            }
            else
            {
                // The claim event is posted before onRequestSuccess runs, so event listeners see
                // the claim before the caller's callback does.
                EventBus.Instance.Send<ClaimItemFragmentEvent>(new ClaimItemFragmentEvent(model.ItemDTO.itemDef_id, fromQuantity, claimCost));

                if (onRequestSuccess != null)
                    onRequestSuccess(resp, model);
            }
        }).WithFailureHandler((IRequestInfo reqInfo, int reason, string desc) => {
            IsRequestInProgress = false;
            LogErrorOnFailure(reason, desc);

            HandleError(DEC.FRAG06, reason, false);

            if (onRequestFailure != null)
                onRequestFailure();

            return false;
        }).Execute(120f);
    }

    /// <summary>
    /// Follows the same flow as ClaimItemFromFragments, but with convert result codes, FRAG07
    /// through FRAG10, and a ConvertFragmentEvent carrying fromQuantity and toQuantity.
    /// </summary>
    public void ConvertFragments(FragmentViewModel model, long fromQuantity, long toQuantity, Action<BlackcombFragmentConvertResponse, FragmentViewModel> onRequestSuccess, Action onRequestFailure)
    {
        if (_dErr == null)
            _dErr = new DisplayedErrors("FRAG");

        IsRequestInProgress = true;
        BlackcombOnlineManager.Instance.Client.InventoryClient.ConvertFragments(model.ItemDTO)
            .WithSuccessHandler((BlackcombFragmentConvertResponse resp) => {
            IsRequestInProgress = false;

            if (resp.result != BlackcombFragmentConvertResponse.SUCCESS)
            {
                switch (resp.result)
                {
                    case BlackcombFragmentConvertResponse.ITEMSLOTILLEGALQUANTITY:
                        HandleError(DEC.FRAG07, 0, false);
                        break;

                    case BlackcombFragmentConvertResponse.INVALID_FRAGMENT_CONFIG:
                        HandleError(DEC.FRAG08, 0, false);
                        break;

                    case BlackcombFragmentConvertResponse.INVALID_QUANTITY:
                        HandleError(DEC.FRAG09, 0, false);
                        break;
                }

                if (onRequestFailure != null)
                    onRequestFailure();
            }
            else
            {
                EventBus.Instance.Send<ConvertFragmentEvent>(new ConvertFragmentEvent(model.ItemDTO.itemDef_id, fromQuantity, toQuantity));

                if (onRequestSuccess != null)
                    onRequestSuccess(resp, model);
            }
        }).WithFailureHandler((IRequestInfo reqInfo, int reason, string desc) => {
            IsRequestInProgress = false;
            LogErrorOnFailure(reason, desc);

            HandleError(DEC.FRAG10, reason, false);

            if (onRequestFailure != null)
                onRequestFailure();

            return true;
        }).Execute(120f);
    }

    /// <summary>
    /// A null description is logged as an empty string, so the message still reads "desc=" with
    /// nothing after it.
    /// </summary>
    private void LogErrorOnFailure(int reason, string description)
    {
        GARLETORDebug.LogError(string.Format("fragment request reason={0}, desc={1}", reason, description ?? String.Empty));
    }

    /// <summary>
    /// Passes the reason to the online manager's server error handling first, where 0 is used for
    /// result-code errors, and then shows a popup. With restart true the screen stack is cleared
    /// and the popup's button resets the app, but every call shown passes false, so the popup
    /// simply closes.
    /// </summary>
    private void HandleError(DEC displayErrorCode, int reason = 0, bool restart = true)
    {
        BlackcombOnlineManager.Instance.HandleServerError((ApplicationCode)reason);

        if (restart == true)
        {
            // If we're restarting, clear the screen stack so the user is presented with the correct place
            // to be once the app is re-initialized
            BlackcombScreenManager.PopAllScreensAndOverlays();

            // Restart the app to, avoid desyncs

            ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(
                _dErr.GetString(displayErrorCode), "Oh No!", "Ok", Utility.GameFlowHelpers.ResetApp, false, false);
        }
        else
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(
                _dErr.GetString(displayErrorCode), "Oh No!", "Ok", null, false, false);
        }
    }

    /// <summary>
    /// Returns a new zero-quantity instance with fixed definition and slot ids, so callers can
    /// modify it without affecting each other.
    /// </summary>
    public ItemInstanceDTO GetPlaceholderFragmentInstance()
    {
        var itemInstanceDTO = new ItemInstanceDTO()
        {
            id = 0,
            itemDef_id = 150000000L,
            quantity = 0,
            maxQuantity = null,
            level = 1,
            itemSlot_id = 1007,
            itemSlotSequence = 0,
            meta = null
        };
        return itemInstanceDTO;
    }

    /// <summary>
    /// Builds zero-quantity entries for fragments the player does not hold but that should still be
    /// listed. A fragment with quantity above 0 is skipped, and so is one that is neither
    /// alwaysVisible nor promotional. For example, a promotional definition the player has never
    /// collected gets an entry, while one held with quantity 3 does not.
    /// </summary>
    public List<ItemInstanceDTO> GetPlaceholderFragmentInstances()
    {
        List<long> acquiredFragmentItemDefIds = InventoryTools.GetAllFragments()
                                                    .Where(nth => nth.quantity > 0)
                                                    .Select(nth => nth.itemDef_id)
                                                    .ToList();
        List<long> promotionalFragmentIds = GetPromotionalFragmentIds();

        Dictionary<int, SimTunableObject> tuning = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Fragments);
        List<int> keys = tuning.Keys.ToList();
        var fragments = new List<ItemInstanceDTO>();
        for (var i = 0; i < keys.Count; i++)
        {
            var key = keys[i];
            SimFragmentDefinition currTuning = tuning[key] as SimFragmentDefinition;

            // Tuning keys are ints, while the id lists hold longs, and the int key widens to long
            // for these lookups.
            bool promotional = promotionalFragmentIds.Contains(key);
            if (acquiredFragmentItemDefIds.Contains(key))
                continue;

            if (!currTuning.alwaysVisible && !promotional)
                continue;

            fragments.Add(new ItemInstanceDTO()
            {
                id = 0,
                itemDef_id = tuning.Keys.ToList()[i],
                quantity = 0,
                maxQuantity = null,
                level = 1,
                itemSlot_id = 1007,
                itemSlotSequence = 0,
                meta = null
            });
        }

        return fragments;
    }

    /// <summary>
    /// Compares the owned amount of the currency item 3002 with the cost, counting a missing
    /// instance as 0. For example, owning 40 with a cost of 50 gives newAmount -10, so the result
    /// is false and the popup reports the shortfall as 10. Owning exactly the cost passes.
    /// </summary>
    public bool ValidateSufficientClaimFunds(long cost, bool showPopup = true)
    {
        var resourceInstanceObj = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3002L);
        int owned = (resourceInstanceObj != null) ? resourceInstanceObj.quantity : 0;

        // Widening to long before subtracting keeps a large cost from overflowing int arithmetic.
        long newAmount = (long)owned - cost;
        bool result = (newAmount >= 0);

        if (!result && showPopup)
        {
            ScreenManager.Instance.PushScreen<GenericPopupTwo>().FillTemp
            (
                LocManager.Instance.GetLocString("S_GENERICERROR01"),
                LocManager.Instance.GetSubstitutedLocString("S_ORBS_INFO", new string[] { ConfigMan.Get().PremiumCurrencyIconTag }, new object[] { Mathf.Abs((float)newAmount) }),
                LocManager.Instance.GetLocString("S_NOT_NOW"),
                null,
                LocManager.Instance.GetLocString("S_BUY_ORBS"),
                () =>
                {
                    // The buy button opens the store screen, and the not-now button has no action.
                    ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs());
                }
            );
        }

        return result;
    }

    /// <summary>
    /// Joins the localized source names with ", ". For example, ids ["A","B"] become "locA, locB".
    /// A fragment listed as no longer available also gets the store source, added only if it is not
    /// already there.
    /// </summary>
    public string GetFragmentSources(SimFragmentDefinition simFragmentDef)
    {
        List<long> noLongerAvailableFragmentIds = GetNoLongerAvailableFragmentIds();
        List<string> fragmentSources = simFragmentDef.SourceLocIds;

        if (noLongerAvailableFragmentIds.Contains(simFragmentDef.id) && !fragmentSources.Contains("S_FRAGMENT_SOURCE_STORE"))
        {
            // This adds to the list returned by the definition's SourceLocIds.
            fragmentSources.Add("S_FRAGMENT_SOURCE_STORE");
        }

        // Setting Length to 0 clears text left from an earlier call before the builder is reused.
        stringBuilder.Length = 0;
        for (int i = 0; i < fragmentSources.Count; i++)
        {
            // Empty or null ids are skipped. The separator depends only on position, being added
            // after every entry except the last index.
            if (!string.IsNullOrEmpty(fragmentSources[i]))
            {
                stringBuilder.Append(LocManager.Instance.GetLocString(fragmentSources[i]));
                if (i < fragmentSources.Count - 1)
                {
                    stringBuilder.Append(", ");
                }
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns true as soon as any held fragment meets its definition's quantityRequired. For
    /// example, 30 held against 50 required does not count, while 50 against 50 does. An empty
    /// inventory returns false.
    /// </summary>
    public bool HasAvailableFragmentClaims()
    {
        List<ItemInstanceDTO> currInventory = InventoryTools.GetAllFragments();

        Dictionary<int, SimTunableObject> tuning = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Fragments);

        for (int i = 0; i < currInventory.Count; i++)
        {
            ItemInstanceDTO instance = currInventory[i];
            // The indexer is used here, so a held fragment whose definition is not in tuning
            // throws KeyNotFoundException rather than being skipped.
            SimFragmentDefinition simFragmentDef = tuning[(int)instance.itemDef_id] as SimFragmentDefinition;

            bool canClaim = instance.quantity >= simFragmentDef.quantityRequired;

            if (canClaim)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Checks only the first instance found for the definition. If the player holds none, it
    /// returns false without consulting tuning.
    /// </summary>
    public bool HasAvailableFragmentClaim(long fragmentId)
    {
        ItemInstanceDTO instance = InventoryTools.GetAllInstancesByItemDef(fragmentId).FirstOrDefault();

        if (instance == null)
            return false;

        Dictionary<int, SimTunableObject> tuning = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Fragments);

        SimFragmentDefinition simFragmentDef = tuning[(int)fragmentId] as SimFragmentDefinition;

        // Uses the same rule as HasAvailableFragmentClaims: a claim is possible when the held
        // quantity is at least quantityRequired.
        bool canClaim = instance.quantity >= simFragmentDef.quantityRequired;

        if (canClaim)
            return true;

        return false;
    }
}
