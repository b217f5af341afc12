/*
 * Builds the store's tab row from a list of catalog names and shows the tiles of one catalog at a
 * time. Setup stores the names, localizes them for the tab labels, points the tabs' selection
 * callback at ShowTab and shows the chosen tab. ShowTab then clears the grid's children and has
 * the populator fill the grid from the IAP manager's catalog of that name. TabController gives
 * outside code the same ShowTab entry.
 */
using System.Collections.Generic;
using UnityEngine;
using TalviNia;
using TalviNia.Tags;

// Class: RealMoneyStoreScreen2
//
// The store: one tab a purchase catalog (the catalogs given to Setup, in their order), and
// the tiles of the selected catalog's items, made by the screen's StoreScreenPopulator.
//
public class RealMoneyStoreScreen2 : BlackcombScreen
{
	// Selects the store's tabs from outside the screen.
	public class TabController
	{
		private readonly RealMoneyStoreScreen2 screen;

		public TabController(RealMoneyStoreScreen2 screen)
		{
			this.screen = screen;
		}

		public void SetActiveTab(int index)
		{
			screen.ShowTab(index);
		}
	}

	[RagTag("Tabs")]
	private TabsItems tabsItems;

	[RagTag("Store Grid")]
	private UIGrid storeGrid;

	[SerializeField]
	private StoreScreenPopulator populator;

	private string[] catalogNames = new string[0];
	private int activeTab = -1;
	private TabController _tabController;

	public TabController tabController
	{
		get { return _tabController ?? (_tabController = new TabController(this)); }
	}

	public void Setup(string[] items, int selectedTab = 0)
	{
		catalogNames = items ?? new string[0];
		// An out-of-range selection falls back to the first tab; with no catalogs at all, ShowTab
		// then returns at once.
		if (selectedTab < 0 || selectedTab >= catalogNames.Length)
		{
			selectedTab = 0;
		}

		List<string> tabTexts = new List<string>();
		foreach (string catalogName in catalogNames)
		{
			tabTexts.Add(LocManager.Instance.GetLocString(catalogName));
		}

		// Reset here so that, after a second Setup, ShowTab does not skip the selected index as
		// already active.
		activeTab = -1;
		if (tabsItems != null)
		{
			tabsItems.onChangeSelectedIndex = ShowTab;
			tabsItems.SetItems(tabTexts, selectedTab);
		}
		ShowTab(selectedTab);
	}

	private void ShowTab(int index)
	{
		// activeTab is set before SetSelectedIndex, so a selection callback that comes back into
		// ShowTab returns here instead of rebuilding the grid again.
		if (index < 0 || index >= catalogNames.Length || index == activeTab)
		{
			return;
		}
		activeTab = index;
		if (tabsItems != null)
		{
			tabsItems.SetSelectedIndex(index);
		}

		if (storeGrid == null || populator == null)
		{
			return;
		}
		ClearTiles();
		PurchaseCatalog catalog = IAPManager.Instance.GetPurchaseCatalog(catalogNames[index]);
		if (catalog == null)
		{
			// An unknown catalog leaves the grid empty, because the old tiles are already cleared.
			GARLETORDebug.LogError("Catalog does not exist: " + catalogNames[index]);
			return;
		}
		populator.PopulateFrom(storeGrid.gameObject, catalog);
		storeGrid.repositionNow = true;
	}

	private void ClearTiles()
	{
		for (int i = storeGrid.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(storeGrid.transform.GetChild(i).gameObject);
		}
	}

	public override void OnReturn(UIScreen fromScreen)
	{
		base.OnReturn(fromScreen);
		CurrencyOverlayScreen.UpdateSocialDisplay(true, true);
	}

	[RagTagButton("Close_Btn")]
	public void OnCloseButtonClick()
	{
		ScreenManager.Instance.PopScreen<RealMoneyStoreScreen2>();
	}
}
