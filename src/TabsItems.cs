/*
 * Builds and runs a row of tabs inside a grid. SetItems destroys the old children and creates one
 * tab prefab per text. UpdateItems takes over the tabs already under the grid. Both choose a
 * bounded selected index, restyle every tab, ask the grid to reposition and raise onChangeItems. A
 * tab click comes back through OnClickTab, which finds the tab's index and calls SetSelectedIndex.
 * onChangeSelectedIndex fires only when the index really changes. Clear drops the list, sets the
 * index to -1 and raises onChangeItems with null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TalviNia.Tags;

public class TabsItems : MonoBehaviour 
{
	[RagTag("Tab Grid")] private UIGrid tabGrid;
	[RagTag("Tab Grid")] private UIWidget tabWidget;

	public bool StretchTabs = true;
	public bool StretchTabsHeight;
	public GameObject tabPrefab;
	
	public List<TabItem> items;
	private int selectedIndex;
    private TabItem selectedItem;
	public Action<List<TabItem>> onChangeItems;
	public Action<int> onChangeSelectedIndex;

    public void SetItems(List<string> tabsTexts, int selectedIndex = 0, List<object> tabsData = null)
	{
        // A null or empty text list has the same effect as Clear.
        if (tabsTexts == null || tabsTexts.Count == 0)
        {
            Clear();
        }
        else
        {
            ClearTabGrid();
            // The size is written to the prefab before the tabs are created, so each new tab
            // starts at that size.
            if (StretchTabs) CalculateAndSetTabWidths(tabsTexts.Count);
            if (StretchTabsHeight) SetTabHeight();
            items = new List<TabItem>();
            int numOfTabs = tabsTexts.Count;
            // A data list whose length does not match the texts is dropped entirely, so every tab
            // gets null data.
            if (tabsData != null && tabsData.Count != numOfTabs) tabsData = null;
            for (int i = 0; i < numOfTabs; i++)
            {
                TabItem item = tabGrid.gameObject.AddChild(tabPrefab).GetComponent<TabItem>();
                item.Initialize(tabsTexts[i], OnClickTab, tabsData == null ? null : tabsData[i]);
                items.Add(item);
            }
            // An out-of-range index falls back to 0. Example: with 3 tabs, index 5 selects tab 0.
            this.selectedIndex = selectedIndex>=0 && selectedIndex<numOfTabs?selectedIndex:0;
            this.selectedItem = this.items[this.selectedIndex];
            UpdateTabsStates();
            tabGrid.repositionNow = true;
            this.tabGrid.transform.localPosition = Vector3.zero;
            if (onChangeItems != null)
            {
                onChangeItems(items);
            }
        }
    }

    public void UpdateItems(int selectedIndex = 0)
	{
		tabWidget.Update();
		int numOfTabs = tabGrid.transform.childCount;
		// Each cell is the widget width divided by the tab count, rounded up. Example: width 301
		// with 4 tabs gives ceil(75.25) = 76.
		int xSize = Mathf.CeilToInt((float)tabWidget.width / (float)numOfTabs);
		int ySize = (int)tabGrid.cellHeight;
		tabGrid.cellWidth = xSize;
		items = new List<TabItem>();
		foreach (Transform tabObj in tabGrid.transform)
		{
			tabObj.GetComponent<UIWidget>().width = xSize;
			tabObj.GetComponent<UIWidget>().height = ySize;
			TabItem item = tabObj.gameObject.GetComponent<TabItem>();
			// Tabs already in the grid get this component's click handler, because they did not
			// come through Initialize here.
			item.onClick = OnClickTab;
			items.Add(item);
		}
        this.selectedIndex = selectedIndex >= 0 && selectedIndex < numOfTabs ? selectedIndex : 0;
        this.selectedItem = this.items[this.selectedIndex];
        UpdateTabsStates();
		tabGrid.repositionNow = true;
        if (onChangeItems != null)
        {
            onChangeItems(items);
        }
	}

	public void SetSelectedIndex(int index)
	{
        // Choosing the tab that is already selected, or an index out of range, changes nothing and
        // raises no event.
        if (this.selectedIndex != index && items != null && index >= 0 && index < items.Count)
		{
            this.selectedIndex = index;
            this.selectedItem = items[selectedIndex];
            UpdateTabsStates();
            if (onChangeSelectedIndex != null)
            {
                onChangeSelectedIndex(index);
            }
        }		
	}

	public int SelectedTabIndex
	{
		get { return selectedIndex; }
		// Setting the property goes through the same checks and event as SetSelectedIndex.
		set { SetSelectedIndex(value); }
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}

    public TabItem GetSelectedItem()
	{
        return selectedItem;
	}

	void OnClickTab(TabItem tabItem)
	{
		// Clicks from tabs that are not in the current list are ignored.
		if (items.Contains(tabItem))
		{
			int foundIndex = items.IndexOf(tabItem);
			SetSelectedIndex(foundIndex);
        }		
	}

	void UpdateTabsStates()
	{
        int numOfTabs = items.Count;
		for (int i = 0; i < numOfTabs; i++)
		{
			if (i == selectedIndex)
			{
				items[i].EnabledState();
			}
			else 
			{
				items[i].DisabledState();
			}
		}
	}

    public void Clear()
    {
        // onChangeItems is given the null list below.
        items = null;
        selectedItem = null;
        selectedIndex = -1;        
        ClearTabGrid();
        if (onChangeItems != null)
        {
            onChangeItems(items);
        }
    }

    private void CalculateAndSetTabWidths(int numOfTabs)
    {
        tabWidget.Update();
        int xSize = Mathf.CeilToInt((float)tabWidget.width / (float)numOfTabs);
        tabGrid.cellWidth = xSize;
        tabPrefab.GetComponent<UIWidget>().width = xSize;
    }

    private void SetTabHeight()
    {
        tabWidget.Update();        
        // The grid's float cell height is cut to an int for the prefab's height.
        tabPrefab.GetComponent<UIWidget>().height = (int)tabGrid.cellHeight;
    }

    private void ClearTabGrid()
    {
        foreach (Transform child in tabGrid.transform)
        {
            // Unity's Destroy removes the object at the end of the frame, not at once.
            Destroy(child.gameObject);
        }
    }
}
