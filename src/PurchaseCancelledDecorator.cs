/*
 * Sets a purchase-cancelled popup's title and subtitle to fixed localized texts, ignoring the
 * metadata passed in.
 */
using TalviNia;
using TalviNia.Store;
using TalviNia.Tags;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseCancelledDecorator : UIDecorator
{
    [RagTag("Title"), SerializeField]
    UILabel title;

    [RagTag("Subtitle"), SerializeField]
    UILabel subtitle;

	public override void Decorate(Dictionary<string, object> metaData)
    {
        SetLocLabel(title, Constants.Locale.PURCHASECANCELLED_TITLE_1);
        SetLocLabel(subtitle, Constants.Locale.PURCHASECANCELLED_SUBTITLE_1);
    }

    /// <summary>
    /// Looks the key up through the LocManager singleton and skips unassigned labels.
    /// </summary>
    void SetLocLabel(UILabel label, string labelLocKey)
    {
        if (label != null)
            label.text = TalviNia.LocManager.Instance.GetLocString(labelLocKey);
    }
}
