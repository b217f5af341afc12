/*
 * Shows a starter-pack offer's contents and runs its purchase. Setup must run before the buttons
 * are used: it saves the data, records the show time, subscribes to purchase events and builds one
 * grid child per "validPurchases" entry. A Buy click on an unrestricted item pushes a waiting
 * screen, disables input and starts the purchase. Success unsubscribes, restores input, hides the
 * offer button and closes. Failure only re-enables input and leaves the waiting screen and the
 * subscriptions in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Store;
using TalviNia.Tags;
using UnityEngine;
using Utility;

/// <summary>
/// Unity attaches a BlackcombTimedDecorator to the object when this component is added.
/// </summary>
[RequireComponent(typeof(BlackcombTimedDecorator))]
public class MoreInfoStarterPackScreen : RagTagScreen, IPopUpManager
{
	[RagTag("Grid")]
	private UIGrid uiGrid;

	[RagTag("Buy Button")]
	private UIButton buyBtn;

	public GameObject bundleItemPrefab;

	public List<UIDecorator> decorators;

	public BlackcombTimedDecorator timedDecorator;

	private StarterPackData data;

	/// <summary>
	/// Overwritten by Setup with data.button. A null here makes OpenScreen and OnPurchaseSuccess
	/// throw.
	/// </summary>
	private StarterPackOfferButton button;

	/// <summary>
	/// Set through SetCloseAction and invoked at most once per assignment.
	/// </summary>
	private Action onClose;

	public void AssignButton(StarterPackOfferButton button)
	{
		this.button = button;
	}

	public void Setup(StarterPackData data)
	{
		this.data = data;
		button = data.button;
		SpecialOffersHelper.SaveLastShownTime("StarterPack", data.offerType);
		// Both handlers are removed only on success or close, so repeated Setup calls without a
		// close add duplicate subscriptions.
		Singleton<SpecialOffersManager>.Instance.onPurchaseSuccess += OnPurchaseSuccess;
		Singleton<SpecialOffersManager>.Instance.onPurchaseFailure += OnPurchaseFailure;
		// Removes the previous items first so that calling Setup again does not add to the last
		// offer's list.
		ClearGrid();
		// The foreach casts each element to Dictionary<string, object>, and
		// DecoratorCollection.Apply decorates one bundle item from it.
		IEnumerable enumerable = data.purchaseMeta["validPurchases"] as IEnumerable;
		foreach (Dictionary<string, object> item in enumerable)
		{
			NGUITools.AddChild(uiGrid.gameObject, bundleItemPrefab).GetComponent<DecoratorCollection>().Apply(item);
		}
		uiGrid.repositionNow = true;
		buyBtn.isEnabled = true;
		// Each decorator is re-enabled before it is decorated with the whole offer metadata.
		foreach (UIDecorator decorator in decorators)
		{
			decorator.enabled = true;
			decorator.Decorate(data.purchaseMeta);
		}
		// Starts the countdown from offerStart and durationMin.
		timedDecorator.Decorate(data.purchaseMeta, data.offerStart, data.durationMin);
		buyBtn.isEnabled = true;
	}

	private void ClearGrid()
	{
		foreach (Transform item in uiGrid.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
	}

	[RagTagButton("Close Modal")]
	public void OnCloseClick()
	{
		Singleton<SpecialOffersManager>.Instance.onPurchaseSuccess -= OnPurchaseSuccess;
		Singleton<SpecialOffersManager>.Instance.onPurchaseFailure -= OnPurchaseFailure;
		ScreenManager.Instance.PopScreen<MoreInfoStarterPackScreen>();
		if (onClose != null)
		{
			onClose();
			onClose = null;
		}
	}

	[RagTagButton("Buy Button")]
	public void OnBuyButtonClick()
	{
		if (!data.purchaseItem.PurchaseIsRestricted())
		{
			ScreenManager.Instance.PushScreen<WaitingScreen>();
			if (ScreenManager.Instance.InputEnabled)
			{
				ScreenManager.Instance.DisableInput();
			}
			Singleton<SpecialOffersManager>.Instance.PurchaseSpeciallOffer(data.purchaseItem);
		}
		else
		{
			// The restricted-purchase popup uses the "attentionButton" style.
			ScreenManager.Instance.PushScreen<GenericPopupThree>().FillTemp(LocManager.Instance.GetLocString("STR_SORRY_YOU_CAN_T_BUY_THIS_NIX").ToUpper(), LocManager.Instance.GetLocString("STR_REQUIRE_SECRET_LOGIC"), false, "attentionButton", null, false);
		}
	}

	private void OnPurchaseSuccess()
	{
		Singleton<SpecialOffersManager>.Instance.onPurchaseSuccess -= OnPurchaseSuccess;
		Singleton<SpecialOffersManager>.Instance.onPurchaseFailure -= OnPurchaseFailure;
		ScreenManager.Instance.PopScreen<WaitingScreen>();
		if (!ScreenManager.Instance.InputEnabled)
		{
			ScreenManager.Instance.EnableInput();
		}
		// Hiding the offer button keeps a bought pack from being reopened from it. OnCloseClick
		// then unsubscribes again, which is harmless because removing an absent handler does
		// nothing.
		button.gameObject.SetActive(false);
		OnCloseClick();
	}

	private void OnPurchaseFailure()
	{
		// The waiting screen pushed by the Buy click is not popped here, and neither handler is
		// unsubscribed.
		if (!ScreenManager.Instance.InputEnabled)
		{
			ScreenManager.Instance.EnableInput();
		}
	}

	public void SetCloseAction(Action action)
	{
		onClose = action;
	}

	/// <summary>
	/// The delegate ignores the key and reopens the offer through the button's OnOfferClick.
	/// </summary>
	public Action GetOpenAction(string key)
	{
		return OpenScreen;
	}

	private void OpenScreen()
	{
		button.OnOfferClick();
	}
}
