/*
 * Fills a purchase result dialog from a metadata dictionary. It reads a VCPurchaseFlowResult
 * stored under "Result" and picks banner text from an optional "BannerType" entry. It then sets
 * the title and subtitle by result code. On success it also turns on the effect object and sends
 * an OnItemPurchased event. OnDisable switches the effect off again, so it stays hidden between
 * uses of the dialog.
 */
using System.Collections.Generic;
using Lornetro.Events;
using TalviNia;
using Tags = TalviNia.Tags;
using TalviNia.Store;
using static TalviNia.Store.VirtualCurrencyPurchaseFlow;
using UnityEngine;

public class BlackcombPurchaseResultDecorator : UIDecorator
{
	[Tags.RagTag ("Title"), HideInInspector]
	public UILabel title;
	[Tags.RagTag ("Subtitle"), HideInInspector]
	public UILabel subtitle;
	[HideInInspector, Tags.RagTag ("SuccessVFXTrigger")]
	public GameObject vfxTrigger;

	/// <summary>
	///  The UIDecorator Decorate method functionality <see cref="Decorate"/> class.
	/// </summary> 
	/// <param name="metaData"> meta data holding a <see cref="VCPurchaseFlowResult"/>.</param>
	public override void Decorate (Dictionary<string, object> metaData)
	{
		// Make sure our effect is not active in inspector
		vfxTrigger.SetActive (false);

		// No meta data, nothing to do...
		if (!metaData.ContainsKey ("Result")) {
			return;
		}
		// The as-cast yields null when "Result" holds some other type, so a wrongly typed value
		// ends the method just as a missing key does.
		if (metaData ["Result"] == null || metaData ["Result"] as VCPurchaseFlowResult == null) {
			return;
		}

		// Show dialog to user

		VCPurchaseFlowResult flowResult = metaData ["Result"] as VCPurchaseFlowResult;
		string bannerText = string.Empty;
		string bannerDescription = string.Empty;

		// For the feature and save types, bannerText keeps the literal key string; any other
		// value, and the no-banner case, go through GetLocString first.
		if (metaData.ContainsKey ("BannerType")) {
			switch (metaData ["BannerType"] as string) {
			case VCPackViewHandler.BANNER_TYPE_FEATURE:
				bannerText = "GENERIC_FEATURE_BANNER";
				bannerDescription = "FEATURE_BANNER_DESCRIPTION";
				break;
			case VCPackViewHandler.BANNER_TYPE_SAVE:
				bannerText = "GENERIC_SAVE_BANNER";
				bannerDescription = "SAVE_BANNER_DESCRIPTION";
				break;
			default:
				bannerText = LocManager.Instance.GetLocString (metaData ["BannerType"].ToString ());
				bannerDescription = "NO_BANNER_DESCRIPTION";
				break;
			}
		} else {
			bannerText = LocManager.Instance.GetLocString ("BANNER_NONE");
			bannerDescription = "NO_BANNER_DESCRIPTION";
		}

		switch (flowResult.code) {
		case VCPurchaseFlowResult.Code.Failed_InsufficientCurrency:
			{
				setLocLabel (title, "PURCHASE_FAIL_HEADER");
                // Only this case uses bannerDescription, substituting bannerText for
                // TOKEN_BANNER_TYPE.
                subtitle.text = LocManager.Instance.GetSubstitutedLocString(bannerDescription, new string[] { "TOKEN_BANNER_TYPE" }, new object[] { bannerText }, true);
					break;
			}
		case VCPurchaseFlowResult.Code.Failed_UserCancelled:
			{
				setLocLabel (title, "PURCHASE_CANCELED_HEADER");
				setLocLabel (subtitle, "PURCHASE_CANCELED_BODY");
				break;
			}
		case VCPurchaseFlowResult.Code.Failed_ServerUnreachable:
			{
				setLocLabel (title, "TITLE_CONNECTION_ERROR");
				setLocLabel (subtitle, "GENERIC_TRY_AGAIN");
				break;
			}
		case VCPurchaseFlowResult.Code.Success:
			{
				vfxTrigger.SetActive (true);

				setLocLabel (title, "PURCHASE_PURCHASED_HEADER");
				// This reads the raw "BannerType" value rather than the bannerText chosen above.
				subtitle.text = LocManager.Instance.GetSubstitutedLocString ("PURCHASE_PURCHASED_BODY",
					new string[] { "TOKEN_BANNER_TYPE" }, new object[] { metaData ["BannerType"].ToString () }, true);
				break;
			}
		case VCPurchaseFlowResult.Code.Failed_NoRoomInSlot:
			{
				setLocLabel (title, "PURCHASE_CANCELED_HEADER");
				setLocLabel (subtitle, "PURCHASE_FAIL_NO_SLOT");
				break;
			}
		// Covers every code not listed above.
		default:
			{
				setLocLabel (title, "BANNER_FAIL_HEADER");
				setLocLabel (subtitle, "BANNER_FAIL_BODY");
				break;
			}
		}

		// The event goes out only after the labels are set, and only for Success.
		if (flowResult.code == VCPurchaseFlowResult.Code.Success) {
			Singleton<EventBus>.Instance.Send<OnItemPurchased> (new OnItemPurchased (flowResult.purchaseItem));
		}
	}

	/// <summary>
	/// A null label is skipped with no error.
	/// </summary>
	private void setLocLabel (UILabel label, string labelLocKey )
	{
		if (label != null)
			label.text = LocManager.Instance.GetLocString (labelLocKey);
	}

	private void OnDisable ()
	{
		//Verify if effect is real for sure
		if( vfxTrigger != null )
			vfxTrigger.SetActive (false);
	}
}
