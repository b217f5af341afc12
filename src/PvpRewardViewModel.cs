/*
 * Holds a reward definition for a PvP reward item, plus press and drag callbacks that only the
 * constructor can set.
 */
using System;
using UnityEngine;
public class PvpRewardViewModel: ItemViewModel
{
	public RewardDefinition rewardDef;
	public bool isCentered;
	public Action<bool, ItemView> onPressHandler {
		get;
		private set;
	}
	public Action<Vector2, ItemView> onDragHandler {
		get;
		private set;
	}
	/// <summary>
	/// Makes and initializes a fresh RewardDefinition; both handlers stay null.
	/// </summary>
	public PvpRewardViewModel()
	{
		this.rewardDef = new RewardDefinition();
		this.rewardDef.Initialize();
	}
	public PvpRewardViewModel(RewardDefinition rewardDef, Action<bool, ItemView> onPressHandler, Action<Vector2, ItemView> onDragHandler)
	{
		this.rewardDef = rewardDef;
		this.onPressHandler = onPressHandler;
		this.onDragHandler = onDragHandler;
	}
}
