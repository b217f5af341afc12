/*
 * Holds the starter-pack, interval-reward and event-reward managers behind a singleton, checks
 * claim flags in player meta, and runs an in-app purchase whose result comes back through static
 * purchase-handler events. A purchase subscribes to the handler. The handler's callback
 * unsubscribes, closes the waiting screen and raises this class's own success or failure event.
 */
using System;
using System.Collections.Generic;
using blackcomb.common;
using blackcomb.common.services.inventory;
using common.x.persistence;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Store;
using Lornetro.Store;

public class SpecialOffersManager : Singleton<SpecialOffersManager>
{
	public StarterPackManager StarterPackManager { get; private set; }
	public IntervalRewardsManager IntervalRewardsManager { get; private set; }
	public EventRewardManager EventRewardManager { get; private set; }	

	/// <summary>
	/// The three manager properties stay null until this runs.
	/// </summary>
	public void InitializeCache ()
	{		
		StarterPackManager = new StarterPackManager();
		IntervalRewardsManager = new IntervalRewardsManager();
        EventRewardManager = new EventRewardManager();
	}

	public bool IsOfferClaimed (string key)
	{
		Dictionary<string, string> meta = MetaHelper.GetMetaMap (BlackcombOnlineManager.Instance.Client.PlayerClient.Player.meta);
		string value = string.Empty;

		// A key counts as claimed only when its meta value equals the shared one constant; a
		// missing key or an empty value is unclaimed.
		if (meta.TryGetValue (key, out value) && !string.IsNullOrEmpty (value) && value == Helper.STRING_ONE) {
			return true;
		}
		return false;
	}	

	/// <summary>
	/// Optional listeners told of the outcome after the waiting screen has been closed.
	/// </summary>
	public event Action onPurchaseSuccess;
	public event Action onPurchaseFailure;

	public void PurchaseSpeciallOffer (PurchaseItem purchaseItem)
	{		
		// unregister listeners to clear any prior registrations
		BlackcombPurchaseHandler.OnPurchaseSuccess -= OnPurchaseSuccess;
		BlackcombPurchaseHandler.OnPurchaseFailure -= OnPurchaseFailure;
		
		// listen for success/failure events
		BlackcombPurchaseHandler.OnPurchaseSuccess += OnPurchaseSuccess;
		BlackcombPurchaseHandler.OnPurchaseFailure += OnPurchaseFailure;
		
		// start the purchase
		IAPManager.Instance.Purchase (purchaseItem);
	}

	private void OnPurchaseSuccess ()
	{		
		// unregister listeners
		BlackcombPurchaseHandler.OnPurchaseSuccess -= OnPurchaseSuccess;
		BlackcombPurchaseHandler.OnPurchaseFailure -= OnPurchaseFailure;

		ScreenManager.Instance.PopScreen<WaitingScreen> ();

		// send optional notifications
		if (onPurchaseSuccess != null) {
			onPurchaseSuccess ();
		}
	}

	private void OnPurchaseFailure ()
	{		
		// unregister listeners
		BlackcombPurchaseHandler.OnPurchaseFailure -= OnPurchaseFailure;

		ScreenManager.Instance.PopScreen<WaitingScreen> ();

		// send optional notifications
		if (onPurchaseFailure != null) {
			onPurchaseFailure ();
		}		
	}
}
