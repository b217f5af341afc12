/*
 * Fills one day tile of the daily rewards calendar from its sequence entry and the player's
 * current streak. It also builds an ItemViewModel for that day's reward, and a click hands the
 * tile to the caller's info callback.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using online.common.services.dailyrewards;
using online.common.services.itemtx;
using UnityEngine;

public class CalendarRewardsTile : MonoBehaviour
{
	[SerializeField] private UILabel dayLabel;
	[SerializeField] private UILabel quantityLabel;
	[SerializeField] private GameObject claimedMarker;
	[SerializeField] private GameObject todayMarker;

	private Action<CalendarRewardsTile> onShowInfo;

	public ItemViewModel ItemViewModel { get; private set; }

	public void Setup(DRSequenceDTO drSequence, int currentStreak, Action<CalendarRewardsTile> onShowInfo)
	{
		this.onShowInfo = onShowInfo;
		// Cleared first so a tile set up again for a day without a reward keeps no stale model.
		ItemViewModel = null;

		if (dayLabel != null)
			dayLabel.text = drSequence.streakSequence.ToString();
		// Days below the current streak show as claimed, and the day equal to it as today; with a
		// streak of 3, days 1 and 2 are claimed and day 3 is today.
		if (claimedMarker != null)
			claimedMarker.SetActive(drSequence.streakSequence < currentStreak);
		if (todayMarker != null)
			todayMarker.SetActive(drSequence.streakSequence == currentStreak);

		if (drSequence.reward_itemTx_id == null)
			return;

		List<ItemTxParamDTO> itemTxParams = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemTxParamsFromItemTxId(drSequence.reward_itemTx_id.Value);
		if (itemTxParams == null || itemTxParams.Count == 0)
			return;

		// Only the first parameter of the reward transaction is shown.
		ItemTxParamDTO param = itemTxParams[0];
		int quantity = param.outChangeQuantity;
		SimDataTypes type = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(param.in_ItemDef_id);
		// Resource items are built from their id alone; every other type is looked up in the game
		// data by type and id.
		if (type == SimDataTypes.ResourceType)
		{
			SimItemDefinition def = new SimItemDefinition(type) { id = (int)param.in_ItemDef_id };
			ItemViewModel = new ItemViewModel(def, InventoryTools.ItemDefIdToSimLootType((int)param.in_ItemDef_id), quantity);
		}
		else
		{
			SimItemDefinition def = GameLoader.DataManager.GetTunableObjectOfType(type, (int)param.in_ItemDef_id) as SimItemDefinition;
			ItemViewModel = new ItemViewModel(def, quantity);
		}

		if (quantityLabel != null)
			quantityLabel.text = "x" + quantity;
	}

	/// <summary>
	/// NGUI click message; it passes this tile to the callback given in Setup.
	/// </summary>
	private void OnClick()
	{
		if (onShowInfo != null)
			onShowInfo(this);
	}
}
