/*
 * Buys stamina with in-game currency: it checks whether the player holds enough of the currency
 * item, then sends a stamina refill request and reports the outcome through a callback.
 * HasSufficientFunds reads the item's transaction parameters and compares the amount to be debited
 * with the amount held. PurchaseVCItem stores the item and callback in fields so that the success
 * and failure handlers, which run when the request finishes, can build the result. Calling
 * PurchaseVCItem again before a request finishes overwrites those fields, so each instance should
 * serve one purchase at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using online.common.services.itemtx;
using online.client.services.itemtx;
using TalviNia.Store;
using blackcomb.common.services.inventory;

namespace Lornetro.Store
{
    public class StaminaVCPurchaseProvider : IVCPurchaseProvider
    {
        private PurchaseItem purchaseItem;
        private Action<VCPurchaseProviderResult> onPurchaseComplete;

        public bool HasSufficientFunds(PurchaseItem purchaseItem)
        {
            List<ItemTxParamDTO> paramsInTransactionType = Singleton<IAPManager>.Instance.ItemTxClient.GetItemTxParamsFromItemTxId(purchaseItem.itemTx_id);
            // The debit parameter is the one whose change times quantity is negative, and First
            // throws if there is none. For example, outChangeQuantity -50 with quantity 2 gives
            // -100, so that parameter is chosen.
            ItemTxParamDTO availableItem = paramsInTransactionType.First(itemTx => itemTx.outChangeQuantity * purchaseItem.quantity < 0);
            // With the numbers above, the required amount is -1 * -50 * 2 = 100, and funds are
            // sufficient when the held quantity of the currency item is at least 100.
            return (-1 * availableItem.outChangeQuantity * purchaseItem.quantity <= Singleton< IAPManager >.Instance.ItemTxClient.GetItemDefQuantity(availableItem.in_ItemDef_id));
        }

        public void PurchaseVCItem(PurchaseItem purchaseItem, Action<VCPurchaseProviderResult> onPurchaseComplete)
        {
            // These fields are read later by OnStaminaPurchaseComplete and
            // OnStaminaPurchaseFailed, which receive only the server's response.
            this.purchaseItem = purchaseItem;
            this.onPurchaseComplete = onPurchaseComplete;

            var httpPost = BlackcombOnlineManager.Instance.Client.InventoryClient.RefillStamina(
                  purchaseItem.sku,
                  purchaseItem.cookie);

            // A null request means nothing can be sent, so the callback runs at once with
            // Failed_ServerUnreachable and no handlers are attached.
            if (httpPost == null)
            {
                this.onPurchaseComplete(new VCPurchaseProviderResult
                {
                    purchaseItem = purchaseItem,
                    resultCode = VCPurchaseProviderResult.Code.Failed_ServerUnreachable,
                    debugReason = online.common.ApplicationMessages.Error.LocalMessages.MSG_013125
                });
                return;
            }

            // Both handlers are registered before Execute, so whichever outcome arrives finds its
            // handler in place.
            httpPost
                  .WithSuccessHandler(this.OnStaminaPurchaseComplete)
                  .WithFailureHandler(this.OnStaminaPurchaseFailed)
                  .Execute();
        }

        private void OnStaminaPurchaseComplete(BlackcombItemTxUpdateResponse inventoryResp)
        {
            var txOutput = inventoryResp.Output;
            // Single throws unless the response holds exactly one instance output. Its result maps
            // to Success, insufficient currency or unknown error.
            if (txOutput.txInstanceOutputs.Single().result == ItemTxResponse.Result.Success)
            {
                onPurchaseComplete(new VCPurchaseProviderResult
                {
                    purchaseItem = purchaseItem,
                    resultCode = VCPurchaseProviderResult.Code.Success,
                    debugReason = online.common.ApplicationMessages.Error.LocalMessages.MSG_013168
                });
            }
            else if (txOutput.txInstanceOutputs.Single().result == ItemTxResponse.Result.Failure_RequirementsNotMet)
            {
                // The server's unmet-requirements result is shown to callers as insufficient
                // currency.
                onPurchaseComplete(new VCPurchaseProviderResult
                {
                    purchaseItem = purchaseItem,
                    resultCode = VCPurchaseProviderResult.Code.Failed_InsufficientCurrency,
                    debugReason = online.common.ApplicationMessages.Error.LocalMessages.MSG_10086
                });
            }
            else
            {
                // Any other server result becomes an unknown error.
                onPurchaseComplete(new VCPurchaseProviderResult
                {
                    purchaseItem = purchaseItem,
                    resultCode = VCPurchaseProviderResult.Code.Failed_UnknownError,
                    debugReason = online.common.ApplicationMessages.Error.LocalMessages.MSG_10038
                });
            }
        }

        private bool OnStaminaPurchaseFailed(IRequestInfo failedRequest, int reason, string description)
        {
            // Enum.Parse accepts the decimal string of the code even when no named member has that
            // value, so the log then shows only the number.
            var applicationCode = (online.common.ApplicationCode)System.Enum.Parse(typeof(online.common.ApplicationCode), reason.ToString());
            GARLETORDebug.LogError(online.common.ApplicationMessages.Error.LocalMessages.MSG_011099 + applicationCode + failedRequest.EndpointUrl);

            // Every transport failure is reported as Failed_ServerUnreachable whatever the reason
            // code was, and the code and endpoint are kept in debugReason.
            onPurchaseComplete(new VCPurchaseProviderResult
            {
                purchaseItem = purchaseItem,
                resultCode = VCPurchaseProviderResult.Code.Failed_ServerUnreachable,
                debugReason = online.common.ApplicationMessages.Error.LocalMessages.MSG_013436 + applicationCode + failedRequest.EndpointUrl
            });

            return true;
        }
    }
}
