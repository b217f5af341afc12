/*
 * Lists inventory items and tracks which of them, and how many, are marked for sale. Configure
 * turns inventory DTOs into element models, skipping zero quantities, and sorts them with a chain
 * of comparers chosen by item type. A click first passes an importance check that may show a
 * warning popup. A confirmed click opens the feeder widget for a quantity in Select mode, or
 * toggles one unit in Multiselect mode. Each quantity change updates the marked list, rebuilds the
 * DTO-to-amount dictionary and the gold total from loot evaluation, and raises OnSellItemsChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common;
using blackcomb.common.random;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.versioning;
using online.common.services.itemtx;
using TalviNia;
using UnityEngine;
using online.common.services;
using Lornetro;

/// <summary>
/// List to display items that player has, allowing to sell them
/// </summary>
public class SellItemsScrollableList : SelectableItemsScrollableList
{
    /// <summary>
    /// Holds the DTO shown in the warning popup and its localized warning text;
    /// IsSellingImportantItem returns null instead when no warning applies.
    /// </summary>
    private class SellItemInfo
    {
        public ItemInstanceDTO ItemDTO { get; set; }
        public string Warning { get; set; }
    }

    #region UI

    [SerializeField]
	private ScrollableFeederCounterWidget feederWidget = null;
    [SerializeField]
    private Vector3 feederOffset = new Vector3();

	#endregion UI


	#region properties

	/// <summary>
	/// Called from OnItemPressed with the pressed element's model; when null, presses do nothing.
	/// </summary>
	public Action<PlayerItemViewModel> OnItemPressedAction;
	
	/// <summary>
	/// Comparers that ItemSortFunc applies in order; FormatData rebuilds the list on every call.
	/// </summary>
	private List<Func<IPlayerItemViewModel, IPlayerItemViewModel, int>> itemSortFuncs = new List<Func<IPlayerItemViewModel,IPlayerItemViewModel,int>>();
	/// <summary>
	/// Element models with a nonzero sell amount; UpdateMaterials rebuilds the dictionary and the
	/// gold total from this list.
	/// </summary>
	private List<ItemListElement.ItemListElementModel> itemsToSell = new List<ItemListElement.ItemListElementModel>();
	private List<ItemListElement.ItemListElementModel> itemsList = new List<ItemListElement.ItemListElementModel>();
    /// <summary>
    /// Maps each marked DTO to its amount to sell; it is rebuilt from itemsToSell, so unmarked
    /// items drop out.
    /// </summary>
    private Dictionary<ItemInstanceDTO, long> formattedItemsToSell = new Dictionary<ItemInstanceDTO, long>();

	private const int ADD_SELL = 1;
	private const int REMOVE_SELL = 0;
    private string listItemType;

    public string CurrentItemType
    {
        get { return listItemType; }
    }

    public Dictionary<ItemInstanceDTO, long> FormattedItemsToSell
    {
        get { return formattedItemsToSell; }
    }

    public int SellItemsCount
    {
        get
        {
            // Adds up amounts rather than counting entries: 3 from one stack plus 1 from another
            // gives 4.
            int sellCount = 0;
            foreach (var item in formattedItemsToSell)
            {
                sellCount += (int)item.Value; 
            }
            return sellCount; 
        }
        
    }

	/// <summary>
	/// Starts as an empty delegate so UpdateMaterials can call it without a null check; it receives
	/// GoldValue.
	/// </summary>
	public Action<int> OnSellItemsChanged = delegate {};
	
	/// <summary>
	/// The element last clicked; the click handlers and OnItemQuantityChanged all act on it, so
	/// OnItemClick must set it first.
	/// </summary>
	private ItemListElement.ItemListElementModel CurrentElementModel { get; set; }
    public int GoldValue { get; private set; }
	#endregion properties
	
    #region public methods

    /// <summary>
    /// Hides the feeder, stores the selection mode and limit, disposes the old list and forgets
    /// marked models before loading the newly formatted data.
    /// </summary>
    public void Configure( List<ItemInstanceDTO> inventoryItems, SelectionType selectionType, string itemType = "character", int maxSelectableItems = 0 )
	{
        listItemType = itemType;
		feederWidget.gameObject.SetActive(false);
		maxSelectableElements = maxSelectableItems;
		this.selectionType = selectionType;

		DisposeList(true);
		itemsToSell.Clear();

        IList itemsListData = FormatData(inventoryItems);
		if(itemsListData != null)
		{
			LoadList
			(
                itemsListData, "가면홀홀주겠어。",
                "이마탁＂",
                " 않모",
                false
			);

		}
	}

    /// <summary>
    /// Builds one model per DTO whose quantity is above zero, so quantities 2, 0 and 5 give two
    /// models, and then sorts them.
    /// </summary>
    private IList FormatData(List<ItemInstanceDTO> inventoryItems)
	{
        itemsList.Clear();

        for (int i = 0; i < inventoryItems.Count; i++)
        {
            ItemInstanceDTO itemDTO = inventoryItems[i];

            if (itemDTO.quantity <= 0) continue;

            PlayerItemViewModel itemInstance = new PlayerItemViewModel(itemDTO);

            itemsList.Add(new ItemListElement.ItemListElementModel(itemInstance, itemDTO.quantity, false, true));
        }
        itemSortFuncs.Clear();
        // The item type picks the leading comparers; any other value leaves only name and id.
        switch (listItemType)
        {
            case SimData.SC:
                itemSortFuncs.Add(PlayerCharacterViewModel.AgentSorterDesc);
                itemSortFuncs.Add(PlayerItemViewModel.StarsSorterAsc);
                itemSortFuncs.Add(PlayerItemViewModel.LevelSorterAsc);
                itemSortFuncs.Add(PlayerItemViewModel.ClassSorterAsc);
                break;
            case SimData.tal:
                itemSortFuncs.Add(PlayerTalismanViewModel.OverflowSorterAsc); // Non Overflow First
                itemSortFuncs.Add(PlayerItemViewModel.ClassSorterAsc);
                itemSortFuncs.Add(PlayerTalismanViewModel.SetEffectSorter);
                itemSortFuncs.Add(PlayerItemViewModel.StarsSorterAsc);
                itemSortFuncs.Add(PlayerItemViewModel.LevelSorterAsc);
                break;
            case SimData.e:
                itemSortFuncs.Add(PlayerMaterialViewModel.EvolutionMaterialSortAsc); // Non evo first
                itemSortFuncs.Add(PlayerEchoViewModel.AbilityEchoSorter); // Echo first
                itemSortFuncs.Add(PlayerItemViewModel.ClassSorterAsc);
                itemSortFuncs.Add(PlayerItemViewModel.StarsSorterAsc);
                break;
            case SimData.r:
                itemSortFuncs.Add(PlayerMaterialViewModel.EvolutionMaterialSortAsc); // Non evo first
                itemSortFuncs.Add(PlayerItemViewModel.ClassSorterAsc);
                itemSortFuncs.Add(PlayerItemViewModel.StarsSorterAsc);
                break;
        }
		// Name and then id close every chain, so items that tie on all earlier keys still get a
		// settled order.
		itemSortFuncs.Add(PlayerItemViewModel.NameSorterAsc);
		itemSortFuncs.Add(PlayerItemViewModel.IdSorterAsc);
        itemsList.Sort(ItemSortFunc);
	    return itemsList;
	}
	
	public override void OnItemClick(SelectableItemsScrollableList.SelectableListElement selectedElement)
	{
		CurrentElementModel = (selectedElement.Data as ItemListElement.ItemListElementModel);
        // The warning appears only for an important item that is not already in
        // formattedItemsToSell, so changing or unmarking an item already marked goes straight
        // through.
        SellItemInfo sellItemInfo = IsSellingImportantItem(CurrentElementModel.itemModel);

        // Ok if it's important, but we are not currently selling it
        if (sellItemInfo != null && !formattedItemsToSell.ContainsKey(CurrentElementModel.itemModel.ItemDTO))
        {
            string title = LocManager.Instance.GetLocString("ID_BC_UI_WARNING"); 
            string button = LocManager.Instance.GetLocString("ID_BC_UI_CHAR_SELL_CONFIRM"); 
            // Confirming re-enters OnItemClickHandler with the same element; the second callback
            // hides the feeder widget.
            ScreenManager.Instance.PushScreen<WarningPopup>().FillTemp(sellItemInfo.ItemDTO, title, sellItemInfo.Warning, false, button, () => { OnItemClickHandler(selectedElement); }, HideFeederWidget);
        }
        else
        {
            OnItemClickHandler(selectedElement);
        }
	}

    /// <summary>
    /// Select mode asks for a quantity through the feeder, Multiselect toggles one unit, and any
    /// other mode runs only the base click.
    /// </summary>
    public void OnItemClickHandler(SelectableItemsScrollableList.SelectableListElement selectedElement)
    {
        base.OnItemClick(selectedElement);
        if (selectionType == SelectionType.Select)
        {
            HandleStackableElementClick(selectedElement);
        }
        else if (selectionType == SelectionType.Multiselect)
        {
            HandleNonStackableElementClick(selectedElement);
        }
    }

	public override void OnItemPressed(SelectableItemsScrollableList.SelectableListElement selectedElement, bool press)
	{
		if(OnItemPressedAction != null)
		{
			var dataItem = (selectedElement.Data as ItemListElement.ItemListElementModel);
			OnItemPressedAction(dataItem.itemModel as PlayerItemViewModel);
		}
	}

    private void HideFeederWidget()
    {
        feederWidget.gameObject.SetActive(false);
    }
	#endregion public methods


	#region private methods

	
	public void HandleStackableElementClick(SelectableItemsScrollableList.SelectableListElement selectedElement)
	{
        PlayerItemViewModel itemModel = CurrentElementModel.itemModel as PlayerItemViewModel;
        feederWidget.gameObject.SetActive(true);
        // Passes the stack amount, 0, and the amount already marked (amount minus afterSellAmount,
        // e.g. 10 − 7 = 3).
        feederWidget.Configure(itemModel.Name, CurrentElementModel.amount, 0, CurrentElementModel.amount - CurrentElementModel.afterSellAmount);
        feederWidget.OnValueChanged += OnItemQuantityChanged;
	}

	/// <summary>
	/// A selected element marks one unit for sale and a deselected one marks none; the value is an
	/// absolute amount, not a change.
	/// </summary>
	public void HandleNonStackableElementClick(SelectableItemsScrollableList.SelectableListElement selectedElement)
	{
		if(CurrentElementModel.selected)
		{
			OnItemQuantityChanged(1);
		}
		else
		{
			OnItemQuantityChanged(0);
		}
	}

	/// <summary>
	/// feederValue is the amount to sell, so with amount 10 and value 4, afterSellAmount becomes 6.
	/// </summary>
	public void OnItemQuantityChanged( long feederValue )
	{
		CurrentElementModel.afterSellAmount = CurrentElementModel.amount - feederValue;
		
		// The model joins itemsToSell when IsBeingSold turns true and leaves when it turns false,
		// and the Contains checks keep it from being added twice.
		if(!itemsToSell.Contains(CurrentElementModel) && CurrentElementModel.IsBeingSold)
		{
			itemsToSell.Add(CurrentElementModel);
		}
		else if(itemsToSell.Contains(CurrentElementModel) && !CurrentElementModel.IsBeingSold)
		{
			itemsToSell.Remove(CurrentElementModel);
		}
		
		// itemsToSell must be up to date before UpdateMaterials rebuilds from it; the list
		// elements are redrawn afterwards.
		this.UpdateMaterials();
		
		UpdateListElements();
	}
	
	/// <summary>
	/// Recomputes everything from scratch: the dictionary and GoldValue are reset, then each marked
	/// item is run through loot evaluation for its amount to sell.
	/// </summary>
	private void UpdateMaterials()
	{
        formattedItemsToSell.Clear();
        GoldValue = 0;
        IDataVersionProvider dataMgr = BlackcombOnlineManager.Instance.DataVersionProvider;
        for (int i = 0; i < itemsToSell.Count; i++)
        {
            var ele = itemsToSell[i];
            formattedItemsToSell.Add(ele.itemModel.ItemDTO, ele.AmountToBeSold);
            // The random provider is built from the item instance id and the roll sequence taken
            // from the DTO.
            LootTableEvaluatorOutput lootOutput = BlackcombInventoryLootHelpers.DoLootForSellItem(GameLoader.DataManager,
                                                                                                  ele.itemModel.ItemDTO.itemDef_id,
                                                                                                  ele.itemModel.ItemDTO.level,
                                                                                                  new HashExRandomProvider(ele.itemModel.ItemInstanceId, BlackcombInventoryLootHelpers.GetRollSequenceFromItemDTO(ele.itemModel.ItemDTO)), 
                                                                                                  ele.AmountToBeSold,
                                                                                                  dataMgr 
                                                                                                  );
            // Gold from each item is cast to int and added to the running total that is passed to
            // OnSellItemsChanged.
            GoldValue += (int)lootOutput.Gold.Quantity;
        }
        OnSellItemsChanged( GoldValue );
	}

    /// <summary>
    /// Returns a warning for an item worth keeping, or null; the shared thresholds are level 10 or
    /// more and star level 4 or more.
    /// </summary>
    private SellItemInfo IsSellingImportantItem(IPlayerItemViewModel model)
    {
        PlayerItemViewModel item = model as PlayerItemViewModel; 
        bool aboveMaxLevel = item.Level >= 10;
        bool aboveMaxStar = item.StarLevel >= 4;
        switch (item.Type)
        {
            // The character checks run in order (sell block list, agent type Eddie, star level,
            // then level) and the first match wins, so a 5-star level-12 character gets the ascend
            // warning.
            case SimDataTypes.Characters:
                SimCharacterDefinition agentDef = item.SimDefinition as SimCharacterDefinition;
                bool isHaziza = agentDef.agentType == SimAgentTypes.Eddie;
                SellItemInfo itemInfo = new SellItemInfo() { ItemDTO = item.ItemDTO };

                long[] idList = Lornetro.SacrificeVars.GetSellBlockList();
                if(idList.Contains((long)agentDef.id))
                {
                    itemInfo.Warning = LocManager.Instance.GetLocString("ID_BC_UI_SELL_AGENTS_4");
                    return itemInfo;
                }
                else if (isHaziza)
                {
                    itemInfo.Warning = LocManager.Instance.GetLocString("ID_BC_UI_SELL_AGENTS_1");
                    return itemInfo;
                }
                else if (aboveMaxStar)
                {
                    itemInfo.Warning = LocManager.Instance.GetLocString("ID_BC_UI_SELL_WARNING_ASCEND");
                    return itemInfo;
                }
                else if (aboveMaxLevel)
                {
                    itemInfo.Warning = LocManager.Instance.GetLocString("ID_BC_UI_SELL_WARNING_RELEASED");
                    return itemInfo;
                }
                break;

            case SimDataTypes.Talisman:

                // Star level is checked before level, so an item meeting both thresholds gets the
                // star warning.
                if (aboveMaxStar) return new SellItemInfo() { ItemDTO = item.ItemDTO, Warning = LocManager.Instance.GetLocString("ID_BC_UI_SELL_TALISMAN_AMULET") };
                if (aboveMaxLevel) return new SellItemInfo() { ItemDTO = item.ItemDTO, Warning = LocManager.Instance.GetLocString("ID_BC_UI_SELL_TALISMAN_RELEASE") };

                break;

            case SimDataTypes.Echoes:
                PlayerMaterialViewModel echo = new PlayerMaterialViewModel(model.ItemDTO, SimDataTypes.Echoes);
                // Echoes warn at star level 3 if they are evolution material and at 4 otherwise,
                // so a 3-star non-evolution echo gets no warning; level is not checked.
                if ((echo.IsEvoMaterial && echo.StarLevel >= 3) || echo.StarLevel >= 4)
                {
                    return new SellItemInfo() { ItemDTO = item.ItemDTO, Warning = LocManager.Instance.GetLocString("ID_BC_UI_SELL_ECHO_REMAKED") }; ;
                }
                break;

            case SimDataTypes.Runes:
                PlayerMaterialViewModel rune = new PlayerMaterialViewModel(model.ItemDTO, SimDataTypes.Runes);
                // Same rule as echoes: star level 3 for evolution material and 4 otherwise.
                if ((rune.IsEvoMaterial && rune.StarLevel >= 3) || rune.StarLevel >= 4)
                {
                    return new SellItemInfo() { ItemDTO = item.ItemDTO, Warning = LocManager.Instance.GetLocString("ID_BC_UI_SELL_RUNE_REMAKED") }; ;
                }
                break;
        }

        return null; 
    }
	
	/// <summary>
	/// Returns the first nonzero result along the comparer chain, so earlier comparers decide
	/// first; it returns 0 only when every comparer ties. It throws on a null list, a null model or
	/// a null comparer.
	/// </summary>
	public int ItemSortFunc(ItemListElement.ItemListElementModel x, ItemListElement.ItemListElementModel y)
    {
        if (itemSortFuncs == null) throw new Exception("Sorter are not created!");
        if (x == null) throw new Exception("Left element is null!");
        if (y == null) throw new Exception("Right element is null!");
        int result = 0;
		
		for(int i = 0; i < itemSortFuncs.Count; i++)
		{
			if(itemSortFuncs[i] == null) throw new Exception("Empty sorter func at i=" + i + "Count =" + itemSortFuncs.Count);
			result = itemSortFuncs[i](x.itemModel,y.itemModel);
			
			if(result != 0)
			{
				return result;
			}
		}
		
		return result;
	}
	#endregion private methods
}
