/*
 * Two static events carry a purchase's outcome from the IAP answer to any listeners. Both handlers
 * log the sku and then raise their event. The failure handler goes on to push a GenericPopupOne,
 * whose title and text depend on whether the reason is the cancelled-transaction code.
 */
using System;
using online.common.services.iap;
using TalviNia;
using TalviNia.Store;

namespace Lornetro.Store
{
    // Tells the game's screens how a store purchase ended, once the IAP manager has its answer; a failed one is told
    // to the player.
    public static class BlackcombPurchaseHandler
    {
        public static event Action OnPurchaseSuccess;
        public static event Action OnPurchaseFailure;

        /// <summary>
        /// Drops every subscriber of both events, so listeners added before this call no longer
        /// hear of purchases.
        /// </summary>
        public static void ResetStaticVariables()
        {
            OnPurchaseSuccess = null;
            OnPurchaseFailure = null;
        }

        public static void HandlePurchaseSuccess(PurchaseItem purchaseItem, PurchaseResult result)
        {
            GARLETORDebug.Log("Purchase verified: " + purchaseItem.sku + " " + result.result);
            if (OnPurchaseSuccess != null)
            {
                OnPurchaseSuccess();
            }
        }

        public static void HandlePurchaseFailure(PurchaseItem purchaseItem, string reason)
        {
            // purchaseItem may be null here; the log then shows an empty sku.
            GARLETORDebug.LogError("Purchase failed: " + (purchaseItem == null ? string.Empty : purchaseItem.sku) + " " + reason);
            if (OnPurchaseFailure != null)
            {
                OnPurchaseFailure();
            }
            // A cancelled transaction gets the cancelled title and subtitle; any other reason gets
            // the generic failure text.
            bool cancelled = reason == PurchaseResult.CANCELED_TRANSACTION;
            ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(cancelled ? Constants.Locale.PURCHASECANCELLED_TITLE_1 : Constants.Locale.ERROR_PURCHASE_FAILED_TITLE,
                cancelled ? Constants.Locale.PURCHASECANCELLED_SUBTITLE_1 : Constants.Locale.ERROR_PURCHASE_FAILED_DESCRIPTION);
        }
    }
}
