/*
 * Shows a chest that the player taps, or dismisses with back, to reveal battle rewards. An OK
 * press then pops the popup and runs the caller's callback once. Configure fills the reward grid
 * from the item pool with up to three items, and opening the chest picks a single-item view or the
 * grid by reward count. The reward container stays transparent until a coroutine reveals it a
 * frame later.
 */
using blackcomb.common.services.loot;
using Lornetro;
using DG.Tweening;
using TalviNia.Tags;
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using System.Collections;

public class BattleRewardPopup : BlackcombScreen
{
    [RagTag("Button_Ok")]
	UIButton okButton;

	[RagTag("Chest_Container")]
	GameObject chestContainer;

	[RagTag("Reward_Pop")]
	UIWidget rewardContainerWidget;

	[RagTag("Reward_View")]
	private ItemView rewardView;

	[RagTag("RewardsScrollView")]
	RewardItemScrollableList scrollableList;
	[RagTag("RewardGrid")]
	UIGrid rewardGrid;

	private List<LootTableEvaluatorOutput.Item> rewardItems;
	private Action buttonCallback;

	/// <summary>
	/// While true, back presses open the chest; afterwards they collect the reward.
	/// </summary>
	private bool isChestClosed = true;

	void Awake()
	{
		isChestClosed = true;
		chestContainer.SetActive(true);
		rewardContainerWidget.alpha = 0;
	}

	public void Configure(List<LootTableEvaluatorOutput.Item> items)
	{
		rewardItems = items;
        // Clears pooled items left by an earlier popup before spawning; with five rewards only the
        // first three are spawned, with two only two.
        PoolManager.Pools["ItemPool"].DespawnAll();
        for (int i = 0; i < 3 && i < items.Count; i++)
		{
            var temp = PoolManager.Pools["ItemPool"].Spawn("RewardItemsProgressUpdated", rewardGrid.transform);
            temp.localScale = Vector3.one;
            var reward = temp.GetComponent<RewardItemListElement>();
			reward.Data = items[i];
			reward.Configure();
		}
		rewardGrid.Reposition();
		rewardGrid.enabled = true;
	}


	void ShowRewardItems()
	{
		// An empty list takes the multiple-reward path, which shows the grid with nothing spawned.
		if (rewardItems.Count == 1)
		{
			scrollableList.gameObject.SetActive(false);
			rewardGrid.gameObject.SetActive(false);
			StartCoroutine(ShowSingleReward());
		}
		else
		{
			rewardView.gameObject.SetActive(false);
			StartCoroutine(ShowMultipleRewards());
		}
	}

	IEnumerator ShowSingleReward()
	{
		LootTableEvaluatorOutput.Item item = rewardItems[0];
		// Item type and reference id index the data manager's tables; an id absent from its table
		// throws.
		var itemDef = GameLoader.DataManager.GetAllTunableObjectsOfType ((SimDataTypes)item.Type) [(int)item.ReferenceID] as SimItemDefinition;

		var itemModel = new ItemViewModel (itemDef, (int)item.Quantity);
		rewardView.Configure (itemModel, null, null);
		// Waits one frame after configuring the view before making the container visible.
		yield return null;
		rewardContainerWidget.alpha = 1;	
	}
	IEnumerator ShowMultipleRewards()
	{
		yield return null;
		rewardContainerWidget.alpha = 1;	
	}
	public override void OnPush()
	{
		base.OnPush();		
		// The listener is added on push and removed on pop, so repeated pushes do not stack
		// handlers.
		EventDelegate.Add(okButton.onClick, OnButtonCollectReward);
	}

	public override void OnPop()
	{
		base.OnPop();
		EventDelegate.Remove(okButton.onClick, OnButtonCollectReward);
	}

	public void SetCallbacks(Action callback = null)
	{
		this.buttonCallback = callback;
	}

	void Update()
	{
		if (CheckBackButtonPress())
		{
			if (isChestClosed)
			{
				OnChestOpen();
			}else
			{
				OnButtonCollectReward();
			}
		}
	}

    public static void set_ProcessCount() { }

    [RagTagButton("Chest_Container")]
	public void OnChestOpen()
	{
		if(isChestClosed){
			isChestClosed = false;
			chestContainer.gameObject.SetActive(false);
			ShowRewardItems();
		}
	}

	protected virtual void OnButtonCollectReward()
	{
		// Ignores presses once the popup is inactive; the callback is cleared after it runs, so it
		// fires at most once per SetCallbacks.
		if (!gameObject.activeSelf) return;
		ScreenManager.Instance.PopScreen<BattleRewardPopup>();
		if (buttonCallback != null)
		{
			buttonCallback();
		}
		buttonCallback = null;
	}
}
