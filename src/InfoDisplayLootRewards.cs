/*
 * Fills a scrollable table with one pooled tooltip per interval reward tier for rewardType. Each
 * tooltip shows the tier's rank range and the items its loot table yields, sorted by item
 * definition id. Start reads the tier list and data version once, spawns elements from the last
 * tier to the first, then repositions the table. An empty tier list spawns nothing.
 */
extern alias online;
using System;
using System.Collections.Generic;
using Lornetro;
using PathologicalGames;
using TalviNia;
using UnityEngine;
using blackcomb.common.services.inventory;

public partial class InfoDisplayLootRewards : MonoBehaviour
{
	[SerializeField] private UIScrollView		scrollView;
	[SerializeField] private UITable 			table;
	/// <summary>
	/// Pool name and spawned element name passed to PoolManager for each tier.
	/// </summary>
	[SerializeField] private string				INFO_POOL	= "HUD";
	[SerializeField] private string 			INFO_ELEMENT= "TooltipGachaReward";
	
	void Start()
	{
		scrollView.ResetPosition();
		List<IntervalRewardData> data = IntervalRewardHelper.GetIntervalRewardData(GameLoader.DataManager, BlackcombOnlineManager.Instance.DataVersionProvider, (int)rewardType); 
		int dataVersion = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData(IntervalRewardHelper.GetVersionKeyForRewardType((int)rewardType));
		
		// Index of the last tier. That tier gets only its rank, under AD_LEVEL_PACK; every other
		// tier runs from its own rank to one below the next tier's rank. Ranks 1, 5 and 10 give
		// "1–4", "5–9" and "10", spawned in the order 10, 5–9, 1–4.
		int dataCount 	=  data.Count - 1;
		for(int i = dataCount; i>=0; i--) // fill upside down
		{
			Transform pooledElement	= PoolManager.Pools[INFO_POOL].Spawn(INFO_ELEMENT, table.transform.position, Quaternion.identity, table.transform);
			pooledElement.localScale= Vector3.one;
			string containerTitle	= string.Empty;
			string containerMessage = string.Empty;
			string containerInfo	= string.Empty;

			List<ItemViewModel> lootModels = new List<ItemViewModel>();

			if(i == dataCount) // last dataset
				containerInfo = LocManager.Instance.GetSubstitutedLocString("AD_LEVEL_PACK", 
				                                                            new string[]{"LEVEL"}, 
				                                                            new object[]{data[i].requiredRank}, true);
			else
				containerInfo = LocManager.Instance.GetSubstitutedLocString("AD_LEVEL_RANGE", 
				                                                            new string[]{"LEVEL", "LEVEL_END"}, 
				                                                            new object[]{data[i].requiredRank, (data[i+1].requiredRank-1)}, true); // - 1 to not overlap the next level option

			// A tier without a loot table still gets an element, with an empty item list.
			var lootData = GameLoader.DataManager.GetLootTable(data[i].lootTable, dataVersion);
			if(lootData != null)
			{
				List<long> actualOutcome = new List<long>(lootModels.Count);
				UILootHelpers.GetItemViewModelsForLootTable(lootModels, actualOutcome, 
				                                            lootData,
				                                            dataVersion);
			}

			// Orders items by ItemDefId, whatever order the loot helper returned them in.
			lootModels.Sort((x,y)=>{return x.ItemDefId.CompareTo(y.ItemDefId);});


			pooledElement.GetComponent<InfoListElement>().Configure(containerTitle, containerMessage,
			                                                        containerInfo, data[i].imagePath, 
			                                                        lootModels);
		}
		
		table.Reposition();
	}
}
