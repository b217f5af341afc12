/*
 * Fills a purchase-failure popup's title and subtitle with localized text chosen from the purchase
 * result stored under PurchaseItem.MetaKey.RESULT; when there is no result, the generic
 * purchase-failed texts are used.
 */
using TalviNia;
using TalviNia.Store;
using TalviNia.Tags;
using System.Collections.Generic;
using UnityEngine;

public class DefaultPurchaseFailedDecorator : UIDecorator
{

    [RagTag("Title"), SerializeField]
    UILabel title;

    [RagTag("Subtitle"), SerializeField]
    UILabel subtitle;


	public override void Decorate(Dictionary<string, object> metaData)
    {
        object tmp;
        // TryGetValue leaves tmp null when the key is missing, so the cast below yields null and
        // the else branch runs; a value of another type makes the cast throw.
        metaData.TryGetValue(PurchaseItem.MetaKey.RESULT, out tmp);

        online.common.services.iap.PurchaseResult messageInfo = (online.common.services.iap.PurchaseResult)tmp;
        if (messageInfo != null)
        {
            // Both branches set the same cancelled-unknown texts, so every non-null result shows
            // them.
            switch (messageInfo.result)
            {
                case online.common.services.iap.PurchaseResult.CANCELED_TRANSACTION:
                    SetLocLabel(title, Constants.Locale.ERROR_PURCHASE_CANCELLED_UNKNOWN_TITLE);
                    SetLocLabel(subtitle, Constants.Locale.ERROR_PURCHASE_CANCELLED_UNKNOWN_DESCRIPTION);
                    break;
                default:
                    SetLocLabel(title, Constants.Locale.ERROR_PURCHASE_CANCELLED_UNKNOWN_TITLE);
                    SetLocLabel(subtitle, Constants.Locale.ERROR_PURCHASE_CANCELLED_UNKNOWN_DESCRIPTION);
                    break;
            }
        }
        else
        {
            SetLocLabel(title, Constants.Locale.ERROR_PURCHASE_FAILED_TITLE);
            SetLocLabel(subtitle, Constants.Locale.ERROR_PURCHASE_FAILED_DESCRIPTION);
        }
    }

    /// <summary>
    /// Skips a label left unassigned, so a prefab can omit either text.
    /// </summary>
    void SetLocLabel(UILabel label, string labelLocKey)
    {
        if (label != null)
            label.text = TalviNia.LocManager.Instance.GetLocString(labelLocKey);
    }
}
