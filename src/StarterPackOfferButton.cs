/*
 * Holds one starter-pack offer's data and drives the button that opens its details screen. Setup
 * asks the starter-pack manager to compute the offer state. It hides the button when there is no
 * data or the state is 0, 3 or 4; otherwise it starts the countdown and shows the button. The
 * timer's expiry hides the button again. OnOfferClick pushes the details screen with the stored
 * data, so Setup must run first. TestStarterPack builds a sample offer from the first catalog item
 * and opens the same screen with no button.
 */
using System;
using System.Collections.Generic;
using common.x.systemex;
using JsonFx.Json;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Store;
using TalviNia.Tags;
using UnityEngine;

public class StarterPackData
{
	/// <summary>
	/// Names for offerState values. Setup compares against the raw numbers rather than these
	/// constants.
	/// </summary>
	public static class OfferState
	{
		public const int NOT_ELIGIBLE = 0;
		public const int OFFERED = 1;
		public const int AVAILABLE = 2;
		public const int PURCHASED = 3;
		public const int EXPIRED = 4;
	}

	public int offerType { get; set; }

	public StarterPackOfferButton button { get; set; }

	public long requiredQuestId { get; set; }

	public long offerFlagDefId { get; set; }

	public DateTime offerStart { get; set; }

	public PurchaseItem purchaseItem { get; set; }

	public Dictionary<string, object> purchaseMeta { get; set; }

	public int offerState { get; set; }

	public string playerMetaKey { get; set; }

	public double durationMin { get; set; }
}
public partial class StarterPackOfferButton : MonoBehaviour
{
	private StarterPackData data;

	public BlackcombTimedDecorator timedDecorator;

	public bool Setup()
	{
		// Assigned before the early return, so an expiry hides the button even if it was shown by
		// an earlier Setup.
		timedDecorator.onTimerExpired = delegate
		{
			base.gameObject.SetActive(false);
		};
		data = Singleton<SpecialOffersManager>.Instance.StarterPackManager.ComputeOfferState((int)offerType, this);
		if (data == null || data.offerState == 0 || data.offerState == 4 || data.offerState == 3)
		{
			base.gameObject.SetActive(false);
			return false;
		}
		timedDecorator.Decorate(data.purchaseMeta, data.offerStart, data.durationMin);
		base.gameObject.SetActive(true);
		// Returns true only for OFFERED (1). An AVAILABLE (2) offer is shown but returns false.
		return data.offerState == 1;
	}

	public static void TestStarterPack()
	{
		// Uses catalog 0 and its first item, so an empty catalog throws here.
		PurchaseCatalog starterPackCatalog = Singleton<SpecialOffersManager>.Instance.StarterPackManager.GetStarterPackCatalog(0);
		PurchaseItem purchaseItem = starterPackCatalog.purchaseItems[0];
		Dictionary<string, object> dictionary = JsonReader.Deserialize<Dictionary<string, object>>(purchaseItem.metaData);
		// Replaces any validPurchases entry from the deserialized metadata with the purchase item
		// itself.
		dictionary["validPurchases"] = purchaseItem;
		// The start time is five minutes after the current UTC time, passed through a Unix-time
		// round trip.
		DateTime offerStart = DateTimeEx.FromUnixTime(DateTimeEx.ToUnixTime(DateTime.UtcNow.ToUniversalTime().AddMinutes(5.0)));
		string valueString = LeanplumManager.variables[LeanplumMessages.StarterPackTiggerQuest].valueString;
		// Stays -1 when the variable is empty. For a non-numeric value such as "abc", the error is
		// logged and TryParse leaves 0.
		int triggerQuestId = -1;
		if (!string.IsNullOrEmpty(valueString) && !int.TryParse(valueString, out triggerQuestId))
		{
			GARLETORDebug.LogError(string.Format(LeanplumMessages.TriggerQuestNonInt, valueString));
		}
		// offerState, durationMin and offerFlagDefId keep their default of zero, and no button is
		// attached.
		StarterPackData data = new StarterPackData
		{
			offerType = 0,
			button = null,
			offerStart = offerStart,
			purchaseItem = purchaseItem,
			purchaseMeta = dictionary,
			requiredQuestId = triggerQuestId
		};
		ScreenManager.Instance.PushScreen<MoreInfoStarterPackScreen>().Setup(data);
	}

	[RagTagButton("More Info Button")]
	public void OnOfferClick()
	{
		// Passes whatever data the last Setup computed, which is null if Setup has not run.
		ScreenManager.Instance.PushScreen<MoreInfoStarterPackScreen>().Setup(data);
	}

	private void OnClose()
	{
		base.gameObject.SetActive(false);
	}
}
