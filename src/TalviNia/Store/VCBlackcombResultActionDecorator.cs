/*
 * Drives the buttons on a virtual-currency purchase result screen. Decorate takes the flow result
 * and an optional store tab from the metadata and caches the result-screen component. When OK is
 * clicked, the click is forwarded to that screen. If currency was insufficient, a real-money store
 * tab is opened, either the given tab or one derived from the item that would have been debited.
 * Otherwise, notifications and the stamina display are refreshed for granted items. Decorate must
 * run before either button, since both read _vcPurchaseFlowResult.code.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;
using online.common.services.itemtx;
using blackcomb.common.services.inventory;
using TalviNia.Tags;

namespace TalviNia.Store
{
    public class VCBlackcombResultActionDecorator : UIDecorator
    {
        [RagTag("Title"), HideInInspector]
        public UILabel title;

        private VirtualCurrencyPurchaseFlow.VCPurchaseFlowResult _vcPurchaseFlowResult;
        private VirtualCurrencyPurchaseResultScreen _virtualCurrencyPurchaseResultScreen;
        /// <summary>
        /// The flag tells "no tab given" apart from tab 0, which the int field holds by default.
        /// </summary>
        private bool _specified_storeTabForInsufficientCurrency = false;
        private int _storeTabForInsufficientCurrency;

        public override void Decorate(Dictionary<string, object> metaData)
        {
            if (metaData.ContainsKey(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_015029))
            {
                // The as cast leaves the field null if the value has another type, and the buttons
                // then throw on .code.
                _vcPurchaseFlowResult = metaData[online.common.services.photon.AuthenticatePhotonClientResponse.MSG_013763] as VirtualCurrencyPurchaseFlow.VCPurchaseFlowResult;
            }
            // This component may be missing, in which case it is null, so OnOKButtonClick checks
            // before using it.
            _virtualCurrencyPurchaseResultScreen = gameObject.GetComponent<VirtualCurrencyPurchaseResultScreen>();

            // optional!
            if (metaData.ContainsKey(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_012637))
            {
                _specified_storeTabForInsufficientCurrency = true;
                // Unboxing with (int) needs the stored value to be a boxed int; a boxed long or
                // double throws InvalidCastException.
                _storeTabForInsufficientCurrency = (int)metaData[online.common.services.photon.AuthenticatePhotonClientResponse.MSG_015369];
            }
        }

        [RagTagButton("OK Button")]
        public void OnOKButtonClick()
        {
            if (_virtualCurrencyPurchaseResultScreen != null)
            {
                _virtualCurrencyPurchaseResultScreen.OnOKButtonClick();
            }

            if (_vcPurchaseFlowResult.code == VirtualCurrencyPurchaseFlow.VCPurchaseFlowResult.Code.Failed_InsufficientCurrency)
            {
                if (_specified_storeTabForInsufficientCurrency)
                {
                    // A negative tab means the store is not opened. Returning skips the refresh,
                    // which acts only on Success anyway.
                    if (_storeTabForInsufficientCurrency >= 0)
                    {
                        DisplayStoreScreen(_storeTabForInsufficientCurrency);
                    }
                    return;
                }
                else
                {
                    // When no tab was given, the tab is derived from the currency item the
                    // purchase would have debited.
                    List<ItemTxParamDTO> paramsForItem = IAPManager.Instance.ItemTxClient.GetItemTxParamsFromItemTxId(_vcPurchaseFlowResult.purchaseItem.itemTx_id);
                    IEnumerable<ItemTxParamDTO> debitParams = paramsForItem.Where(itemTx => itemTx.outChangeQuantity * _vcPurchaseFlowResult.purchaseItem.quantity < 0);
                    if (debitParams == null || debitParams.Count() <= 0)
                    {
                        // If no parameter debits anything, an error is logged and nothing opens.
                        GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_014693);
                        return;
                    }

                    ItemTxParamDTO param = paramsForItem.Where(itemTx => itemTx.outChangeQuantity * _vcPurchaseFlowResult.purchaseItem.quantity < 0).First();
                    long itemDefId = param.in_ItemDef_id;

                    // Blackcomb:  prefered mapping -- first check tab count
                    const int NUM_STORE_TABS_DISPLAYED = 4;
                    // Only the four item definitions starting at StaminaRefill25 map to tabs. For
                    // example, StaminaRefill25 + 2 gives offset 2 and the VirtualCurrency tab,
                    // while offset 1 matches no case and opens no store.
                    if (itemDefId >= (long)ItemDefIds.StaminaRefill25 && itemDefId < (long)ItemDefIds.StaminaRefill25 + NUM_STORE_TABS_DISPLAYED)
                    {
                        var storeItemOffset = (int)(itemDefId - (long)ItemDefIds.StaminaRefill25);
                        switch (storeItemOffset)
                        {
                            case 3:
                                DisplayStoreScreen((int)RealMoneyStoreScreenTab.InAppPurchases);
                                break;
                            case 2:
                                DisplayStoreScreen((int)RealMoneyStoreScreenTab.VirtualCurrency);
                                break;
                            case 0:
                                DisplayStoreScreen((int)RealMoneyStoreScreenTab.FreeStamina);
                                break;
                            case 4:
                                DisplayStoreScreen((int)RealMoneyStoreScreenTab.TimedIAPs);
                                break;

                        }
                    }
                }
            }

            // This runs after a tab is derived, and also for every result other than insufficient
            // currency.
            UpdatePurchasedItems();
        }

        [RagTagButton("Close Modal")]
        public void OnCloseButtonClick()
        {
            // Closing does not open any store and only refreshes after a successful purchase.
            UpdatePurchasedItems();
        }

        private void DisplayStoreScreen(int tabIndex)
        {
            // If the store is not yet on the stack, it is pushed with fresh catalogs. Otherwise
            // the existing instance just switches tab, so a second store screen is never stacked.
            if (!ScreenManager.Instance.StackContains<RealMoneyStoreScreen2>())
            {
                ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs(), tabIndex);
            }
            else
            {
                var screenInstance = ScreenManager.Instance.GetScreenInstance<RealMoneyStoreScreen2>();
                screenInstance.tabController.SetActiveTab(tabIndex);
            }
        }
        

        private void UpdatePurchasedItems()
        {
            // Both steps do nothing unless the flow result is Success.
            this.UpdateItemNotifications();
            this.UpdateStamina();
        }

        private void UpdateItemNotifications()
        {
            if (_vcPurchaseFlowResult.code == VirtualCurrencyPurchaseFlow.VCPurchaseFlowResult.Code.Success)
            {
                var itemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
                List<ItemTxParamDTO> transactionParams = itemTxClient.GetItemTxParamsFromItemTxId(_vcPurchaseFlowResult.purchaseItem.itemTx_id);
                foreach (var itemTx in transactionParams)
                {
                    // A positive change marks an item the purchase granted. Its first instance and
                    // the first tag of its definition are sent to the notification service, and
                    // First throws if the definition has no tags.
                    if (itemTx.outChangeQuantity > 0)
                    {
                        var itemInstanceId = itemTxClient.GetFirstItemInstanceFromItemDefId(itemTx.in_ItemDef_id).id;

                        var tagId = itemTxClient.GetTagsForItemDefByItemDefId(itemTx.in_ItemDef_id).First().itemDefTag_id;
                        NotificationService.Instance.AddNewItem(itemInstanceId, tagId);
                    }
                }
            }
        }

        private void UpdateStamina()
        {
            if (_vcPurchaseFlowResult.code == VirtualCurrencyPurchaseFlow.VCPurchaseFlowResult.Code.Success)
            {
                var itemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
                List<ItemTxParamDTO> transactionParams = itemTxClient.GetItemTxParamsFromItemTxId(_vcPurchaseFlowResult.purchaseItem.itemTx_id);
                foreach (var itemTx in transactionParams)
                {
                    if (itemTx.outChangeQuantity > 0)
                    {
                        // The overlay is refreshed only when the purchase grants StaminaRefill25
                        // or StaminaMax.
                        if (itemTx.in_ItemDef_id == (long)ItemDefIds.StaminaRefill25 ||
                            itemTx.in_ItemDef_id == (long)ItemDefIds.StaminaMax)
                        {
                            // The overlay is looked up under the ScreenManager's object and may be
                            // absent, so it is checked for null.
                            var currencyOverlayScreen = ScreenManager.Instance.GetComponentInChildren<CurrencyOverlayScreen>();
                            if (currencyOverlayScreen != null)
                            {
                                currencyOverlayScreen.UpdateStaminaDisplay();
                            }
                        }
                    }
                }
            }
        }
    }
}
