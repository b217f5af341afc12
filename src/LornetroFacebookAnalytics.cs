/*
 * Reports a session start and paid purchases to Facebook app events. Init logs "SessionStart" on
 * every call but subscribes to purchase events only on its first call, or on the first call after
 * ResetStaticVariables.
 */
using Facebook.Unity;
using System.Collections.Generic;
using Lornetro;
using Lornetro.Events;
using TalviNia.Store;

public class LornetroFacebookAnalytics {

    private static bool initialized;

    public static void ResetStaticVariables() {
        initialized = false;
    }

    public static void Init() {
        if (!initialized) {
            EventBus.Instance.AddListener<OnPurchaseCompleted>(OnPurchaseCompleted);
        }
        initialized = true;
        FB.LogAppEvent("SessionStart");
    }

    private static void OnPurchaseCompleted(object sender, OnPurchaseCompleted args) {
        Transaction t = args.t;
        // Skips failed and free transactions and sends the price and currency type with the sku as
        // the only extra parameter.
        if (t.result == "purchased" && t.price > 0.0f) {
            Dictionary<string, object> pFetchPriceParameters = new Dictionary<string, object>() {
                {  FacebookConstants.AF_CONTENT_ID, t.sku },
            };
            FB.LogPurchase(t.price, t.purchaseResult.currencyType, pFetchPriceParameters);
        }
    }

}
