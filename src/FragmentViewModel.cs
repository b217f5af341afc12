/*
 * Represents a collectable fragment by pairing its definition with an optional inventory instance
 * that holds the owned quantity. The quantity, id and required-count properties fall back to 0
 * when the instance or definition is missing. ModelChanged refetches the instance from inventory,
 * and static comparers and one sort option order fragments by collection progress.
 */
using System;

using Lornetro;

using online.common.services.itemtx;
using blackcomb.common.services.inventory;
using TalviNia;

public class FragmentViewModel : ItemViewModel 
{
	public FragmentViewModel(ItemInstanceDTO itemDto)
	{
		ItemDTO = itemDto;
		// The definition is found by using itemDef_id as a position in the list of all fragment
		// definitions.
		simDefinition = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Fragments)[(int)itemDto.itemDef_id] as SimFragmentDefinition;
	}
	
	public FragmentViewModel(long simDefId)
    {
    	simDefinition = GameLoader.DataManager.GetAllTunableObjectsOfType (SimDataTypes.Fragments) [(int)simDefId] as SimFragmentDefinition;
    }
    
    public FragmentViewModel(SimFragmentDefinition definition)
    {
    	simDefinition = definition;
    }
    
    public SimFragmentDefinition SimDefinition
    {
    	get
    	{
    		return simDefinition as SimFragmentDefinition;
    	}
    }
    
	public ItemInstanceDTO ItemDTO { get; private set; }

	public long ItemInstanceId
	{
		// 0 stands for no inventory instance, and ModelChanged then looks up instance 0.
		get { return ItemDTO != null ? ItemDTO.id : 0; }
	}
	
	public int RequiredQuantity
	{
		get { return SimDefinition != null ? SimDefinition.quantityRequired : 0; }
	}
	
	public int CurrentQuantity
	{
		get { return ItemDTO != null ? ItemDTO.quantity : 0; }
	}
	
	public long ClaimCost
	{
		// The gold cost comes from the inventory loot helper for one unit of this fragment, with
		// quantityRequired as the query parameter.
		get { return BlackcombInventoryLootHelpers.CalculateGoldCost(GameLoader.DataManager, SimDefinition.id, 1, (int)SimDataQueryParam.SimFragmentDefinition__quantityRequired); }
	}
	
	#region Refresh
	
	public void ModelChanged()
	{
		ItemDTO = InventoryTools.GetItemInstanceById(ItemInstanceId);
	}
	
	#endregion
	
	public static int ProgressSortAsc(FragmentViewModel x, FragmentViewModel y)
	{
		// An empty count gives 0 without dividing, while 3 owned of 10 required gives 0.3; a
		// positive count with 0 required gives float infinity.
		float xProgress = x.CurrentQuantity > 0 ? x.CurrentQuantity / (float)x.RequiredQuantity : 0;
		float yProgress = y.CurrentQuantity > 0 ? y.CurrentQuantity / (float)y.RequiredQuantity : 0;
		return xProgress.CompareTo(yProgress);
	}
	
	public static int ProgressSortDesc(FragmentViewModel x, FragmentViewModel y)
	{
		float xProgress = x.CurrentQuantity > 0 ? x.CurrentQuantity / (float)x.RequiredQuantity : 0;
		float yProgress = y.CurrentQuantity > 0 ? y.CurrentQuantity / (float)y.RequiredQuantity : 0;
		return yProgress.CompareTo(xProgress);
	}
	
	public static SortingParameter<FragmentViewModel>[] GetSortingParameters()
	{
		return new SortingParameter<FragmentViewModel>[]
		{
			new SortingParameter<FragmentViewModel>((int)PivotBtn.SortType.Progress, LocManager.Instance.GetLocString(ItemButton.PROGRESS_STRING_ID), ProgressSortAsc, ProgressSortDesc)
		};
	}
}
