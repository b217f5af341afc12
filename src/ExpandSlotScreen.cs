/*
 * Shows a dialog for buying extra slots of one slot type and carries out the purchase. Setup must
 * run first: it stores the expansion definition, works out how many slots the purchase adds, and
 * fills the labels and up to two price buttons. A price button click goes through BuyExpansion,
 * which caches the chosen currency and cost and opens either a not-enough-funds popup that leads
 * to the store or a confirmation popup. Confirming runs ConfirmBuy, which asks the inventory
 * client to expand the slot and closes this screen; on success it reloads the inventory list and
 * sends slot-added and currency-spent events.
 */
using Lornetro.Events;
using online;
using online.client.services.itemtx;
using online.common.services.itemtx;
using online.common.services.photon;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;
using Lornetro;

public class ExpandSlotScreen : UIScreen
{
	/// <summary>
	/// Slot type values compared against slotExpansionDef.slotType. SetupTexts and ConfirmBuy
	/// handle only these two; any other type logs an error and leaves the labels with an empty type
	/// name and a count of zero.
	/// </summary>
	private const long CharacterDesignSlotType = 1L;
	private const long TalismanDesignSlotType = 1003L;
	/// <summary>
	/// Item definition tag ids passed to GetOverflowItemCount, so that temp or overflow items of
	/// the matching kind are added to the displayed slot count.
	/// </summary>
	private const long CharacterDesignTagId = 14L;
	private const long TalismanDesignTagId = 3L;
	/// <summary>
	/// Currency item def ids. ConfirmBuy uses them to choose between the gold and the premium spend
	/// event, and GoToStore opens store tab index 1 only for gold.
	/// </summary>
	private const long GoldItemDefId = 3002L;
	private const long PremiumItemDefId = 3003L;
	/// <summary>
	/// Screen name passed to PushScreen for the success popup; the failure popup is pushed with a
	/// null name.
	/// </summary>
	private const string SuccessPopupName = "SuccessPopup";

	[RagTagAttribute("TitleLabel")]
	private UILabel title;

	[RagTagAttribute("Description_Label")]
	private UILabel descritionLabel;

	[RagTagAttribute("Description_2_Label")]
	private UILabel descrition2Label;

	/// <summary>
	/// Set by Setup and read by the text, price, buy and confirm steps, so the price buttons must
	/// not be used before Setup has run.
	/// </summary>
	private SimSlotExpansionDefinition slotExpansionDef;
	/// <summary>
	/// itemDefId and cost hold the option last picked in BuyExpansion, because the popup callbacks
	/// ConfirmBuy and GoToStore take no arguments and read the values back from here.
	/// </summary>
	private long itemDefId;
	private long cost;
	/// <summary>
	/// Number of slots this purchase adds; shown in the second description line and in the
	/// confirmation text.
	/// </summary>
	private long limitIncrease;

	public void Setup(SimSlotExpansionDefinition slotExpansionDef)
	{
		this.slotExpansionDef = slotExpansionDef;

		// The increase is the definition's limitExpansion minus the limit already added for this
		// slot type; for example, a limitExpansion of 20 with 15 already added gives 5.
		this.limitIncrease = slotExpansionDef.limitExpansion - BlackcombOnlineManager.Instance.Client.InventoryClient.GetAddedSlotExpansionLimit(slotExpansionDef.slotType);

		// SetupTexts needs limitIncrease, so it is computed before either setup call.
		this.SetupTexts();
		this.SetupPrices();
	}

	private void SetupTexts()
	{
		// The current expanded limit, shown as the maximum in the first description line.
		int expansionLimit = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(slotExpansionDef.slotType);
		int currentSlotCount = 0;
		string activeSlotType = string.Empty;

		if (slotExpansionDef.slotType == CharacterDesignSlotType)
		{
			// The count is the inventory screen's listed providers plus matching items in temp or
			// overflow, so items past the limit are still counted; for example, 18 listed plus 2
			// in overflow shows 20.
			currentSlotCount = ServiceLocator.Get<InventoryScreen>().CharacterDataProviders.Count;
			currentSlotCount += GetOverflowItemCount(CharacterDesignTagId);
			activeSlotType = LocManager.Instance.GetLocString(StandardLocalizationTags.CharacterDesignPluralButtonLabel);
		}
		else if (slotExpansionDef.slotType == TalismanDesignSlotType)
		{
			currentSlotCount = ServiceLocator.Get<InventoryScreen>().TalimanDataProviders.Count;
			currentSlotCount += GetOverflowItemCount(TalismanDesignTagId);
			activeSlotType = LocManager.Instance.GetLocString(StandardLocalizationTags.TalismanDesignPluralButtonLabel);
		}
		else
		{
			GARLETORDebug.LogError("Failed to load slot type data, type was " + slotExpansionDef.slotType);
		}

		// Body 1 receives three format arguments in this order: type name, current count, limit.
		descritionLabel.text = string.Format(StandardLocalizationTags.AddSlotsDialogBody1, activeSlotType, currentSlotCount, expansionLimit);
		// The LIMITINCREASE tag in body 2 is replaced with limitIncrease.
		descrition2Label.text = TalviNia.LocManager.Instance.GetSubstitutedLocString(StandardLocalizationTags.AddSlotsDialogBody2Custom, new string[] { TalviNia.CommonTagsConstants.LIMITINCREASE}, new object[] { limitIncrease }, true);
		title.text = LocManager.Instance.GetLocString(StandardLocalizationTags.AddSlotsDialogTitle);
	}

	private void SetupPrices()
	{
		//autosetting grid where applicable
		SlotExpansionPriceButton[] btns = this.GetComponentsInChildren<SlotExpansionPriceButton>(true);
		// Expects at least two SlotExpansionPriceButton children, counting inactive ones because
		// the search passes true. The first button is always set up with item1 and cost1, and the
		// costs are narrowed to int.
		btns[0].Setup(this.slotExpansionDef.item1, (int)this.slotExpansionDef.cost1);
		//if item2 is 0 there is no second option, so set the second button inactive
		if (this.slotExpansionDef.item2 != 0)
		{
			btns[1].Setup(this.slotExpansionDef.item2, (int)this.slotExpansionDef.cost2);
			btns[1].gameObject.SetActive(true);
		}
		else
		{ 
			btns[1].gameObject.SetActive(false);
		}

		// Setting repositionNow makes the grid lay out its children again, so the layout follows
		// the second button being shown or hidden.
		UIGrid grid = this.GetComponentInChildren<UIGrid>();
		grid.repositionNow = true;
	}

	/// <summary>
	/// Counts temp or overflow item instances whose item definition carries the given tag; returns
	/// 0 when there are none.
	/// </summary>
	private int GetOverflowItemCount(long itemDefTagId)
	{
		ItemTxClient itemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
		int count = 0;
		foreach (ItemInstanceDTO itemInst in BlackcombOnlineManager.Instance.Client.InventoryClient.GetItemsInTempOrOverflow())
		{
			if (itemTxClient.HasItemDefTagId(itemInst.itemDef_id, itemDefTagId))
			{
				count++;
			}
		}
		return count;
	}

	public void Update()
	{
		// Escape closes the screen only while it is the top screen, so pressing it while a popup
		// is on top does not close this screen.
		if (Input.GetKeyDown(KeyCode.Escape) && this.IsOnTop)
		{
			OnCloseButton();
		}
	}

	public override void OnReturn(UIScreen fromScreen)
	{
		base.OnReturn(fromScreen);
		// GoToStore sets the first flag to true when it opens the store; this call sets it back to
		// false on the way back.
		CurrencyOverlayScreen.UpdateSocialDisplay(false, true);
	}

	[RagTagButton("CloseButton")]
	public void OnCloseButton()
	{
		// Ignored while the screen is inactive or mid-transition, so a tap during a transition
		// does not pop a screen.
		if (!gameObject.activeSelf || IsTransitioning)
			return;
		ScreenManager.Instance.PopScreen();
	}

	[RagTagButton("Price_1")]
	public void OnItem1Click()
	{
		this.BuyExpansion(slotExpansionDef.item1, slotExpansionDef.cost1);
	}

	[RagTagButton("Price_2")]
	public void OnItem2Click()
	{
		this.BuyExpansion(slotExpansionDef.item2, slotExpansionDef.cost2);
	}

	private void BuyExpansion(long itemDefId, long cost)
	{
		// Same guard as the close button: no purchase popup opens while inactive or transitioning.
		if (!gameObject.activeSelf || IsTransitioning)
			return;

		this.itemDefId = itemDefId;
		this.cost = cost; //cache the values
		// A resource-type item definition is built only to get a view model whose Name labels the
		// currency in both popups.
		SimItemDefinition item = new SimItemDefinition(SimDataTypes.ResourceType) { id = (int)itemDefId, dataType = SimDataTypes.ResourceType };
		ItemViewModel newViewModel = new ItemViewModel(item, InventoryTools.ItemDefIdToSimLootType(itemDefId), -1);
		// Compares the player's held amount of the chosen currency with the cost; for example, 40
		// held against a cost of 50 takes the insufficient branch.
		long amount = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemDefQuantity(itemDefId);
		if (amount < cost)
		{
			string s1 = LocManager.Instance.GetSubstitutedLocString(StandardLocalizationTags.AddSlotsCostMessage, new string[] {StandardLocalizationTags.CurrencyType}, new object[]{ newViewModel.Name }, true);
			// The action button of the insufficient-funds popup calls GoToStore instead of buying.
			ScreenManager.Instance.PushScreen<GenericPopupTwo>(null).FillTemp(s1, LocManager.Instance.GetLocString(CommonLocalizationTags.PopupCheckBalanceTitle), null, LocManager.Instance.GetLocString(CommonLocalizationTags.PopupBuyMoreButton), GoToStore, -1);

		}
		else
		{
			// The confirmation text replaces the limit increase, cost and currency name tags, in
			// that order, and its button calls ConfirmBuy.
			string s = LocManager.Instance.GetSubstitutedLocString(StandardLocalizationTags.AddSlotsExpansionPurchase, 
				new string[] {QuestDefServerTagConstants.LIMIT_INCREASE, PriceButton.TAG_COST1, StandardLocalizationTags.CurrencyType}, 
			    new object[]{ limitIncrease, cost, newViewModel.Name }, true); 
			ScreenManager.Instance.PushScreen<GenericPopupTwo>(null).FillTemp(s, LocManager.Instance.GetLocString(CommonLocalizationTags.AreYouSureTitle), null, LocManager.Instance.GetLocString(CommonLocalizationTags.BuyItButton), ConfirmBuy, 0);
		}
	}

	//helper function for BuyExpansion so I dont need a lambda
	private void ConfirmBuy()
	{
		// ExpandSlot uses the itemDefId cached in BuyExpansion. This screen is popped whether or
		// not the call succeeds, and only then is the result popup pushed.
		bool success = BlackcombOnlineManager.Instance.Client.InventoryClient.ExpandSlot(slotExpansionDef.slotType, itemDefId);
		PopMe();
		if (success)
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>(SuccessPopupName).Fill(StandardLocalizationTags.AddSlotsSuccessTitle, StandardLocalizationTags.AddSlotsSuccessMessage, null, false, false);
			//update the screen we kicked them from
			ServiceLocator.Get<InventoryScreen>().ReloadCurrentList(true);
			//get the expanded slot
			ItemInstanceDTO item = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetSlotExpansionItem(this.slotExpansionDef.slotType);
			//get new limit
			int count = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(this.slotExpansionDef.slotType);
			// purchaseType stays empty for slot types other than the two constants, and in that
			// case no slot-added event is sent.
			string purchaseType = string.Empty;
			//fire off event
			if (slotExpansionDef.slotType == CharacterDesignSlotType)
			{
				purchaseType = "Character";
				Singleton<EventBus>.Instance.Send<OnCharacterSlotAdded>(new OnCharacterSlotAdded(count));
			}
			else if (slotExpansionDef.slotType == TalismanDesignSlotType)
			{
				Singleton<EventBus>.Instance.Send<OnTalismanSlotAdded>(new OnTalismanSlotAdded(count));
				purchaseType = "Talisman";
			}
			
			// The spend event uses the cost cached in BuyExpansion, narrowed to int; a currency
			// other than gold or premium sends no spend event.
			if (this.itemDefId == GoldItemDefId)
			{
				Singleton<EventBus>.Instance.Send<OnEconomyEvent>(new OnGoldSpentEvent(item, (int)this.cost, purchaseType));
			}
			else if (this.itemDefId == PremiumItemDefId)
			{
				Singleton<EventBus>.Instance.Send<OnEconomyEvent>(new OnPremiumSpentEvent(item, (int)this.cost, purchaseType));
			}
		}
		else
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>(null).Fill(StandardLocalizationTags.AddSlotsFailureTitle, StandardLocalizationTags.AddSlotsFailureMessage, null, false, false);
		}
	}

	private void GoToStore()
	{
		// Store tab index 0 is used unless the cached currency is gold, which uses 1.
		int typeIndex = 0;
		if (itemDefId == GoldItemDefId)
		{
			typeIndex = 1;
		}
		ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>(null).Setup(StoreHelper.GetStoreCatalogs(), typeIndex);
		CurrencyOverlayScreen.UpdateSocialDisplay(true, true);
	}
}
