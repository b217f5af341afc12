/*
 * Lists the rewards for the player's current async PVP reward tier and lets the player claim them.
 * OnPush tells the match manager the rewards were displayed and looks up the tier's period reward
 * data. It then spawns one pooled list element per item transaction parameter into the grid and
 * fills the title, description and button labels. The claim button sends the claim, refreshes the
 * currency overlay, destroys the spawned elements, pops the screen and runs the close action.
 */
using UnityEngine;
using Lornetro;
using online.common.services.itemtx;
using online.common.services;
using TalviNia;
using TalviNia.Tags;
using System.Collections.Generic;

public class APvpRewardsPopup : BlackcombScreen, IPopUpManager
{
	[RagTag("Header_Label")]
	private UILabel titleLabel;
	[RagTag("Desc_Label")]
	private UILabel descLabel;
	[RagTag("Button_Label")]
	private UILabel btnLabel;
	[RagTag("Grid")]
	private UIGrid grid;

	/// <summary>
	/// Localization keys read in OnPush. They keep these defaults unless ConfigureLabels replaces
	/// them first.
	/// </summary>
	private string locTitle = "reward_title";
	private string locDesc = "reward_desc_unlock";
	private string locButton = "loc_global_popup_continue_btn";

	private System.Action onCloseAPvpRewards;
	/// <summary>
	/// Holds the elements spawned in OnPush so that OnClaimBtn can remove them.
	/// </summary>
	private List<RewardListElement> listOflistElement = new List<RewardListElement>();

	//----------------------------------------------------------------------
	public override void OnPush()
	{
		base.OnPush();

		Singleton<APVPMatchManager>.Instance.HandlePeriodRewardsDisplayed();

		int tierId = BlackcombOnlineManager.Instance.Client.APVPClient.RewardTierId;

		// Grab the period reward data
		var periodReward = GameLoader.DataManager.GetTunableObjectOfType(
				Lornetro.SimDataTypes.AsyncPVPPeriodRewardData, tierId, 1) as AsyncPVPPeriodRewardData;
		// The tier id must resolve to a period reward row, because its reward item transaction id
		// here and its division name below are read directly.
		List<ItemTxParamDTO> itemTxParams = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemTxParamsFromItemTxId(periodReward.reward_itemTx_id);


		foreach (var param in itemTxParams)
		{
			//Spawn a reward element
			Transform t = PathologicalGames.PoolManager.Pools["LocalPool"].Spawn("ActionWidget", grid.transform.position, Quaternion.identity, grid.transform);

			t.localScale = Vector3.one;
			t.localPosition = Vector3.zero;

			
			RewardListElement pinpadElement = t.GetComponent<RewardListElement>();
			listOflistElement.Add(pinpadElement);

			Lornetro.SimItemDefinition simItemDef;
			ItemViewModel itemView;
			SimDataTypes dataType = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(param.in_ItemDef_id);
			// Resource types get a bare definition that carries only the id, plus a loot type
			// derived from that id. Other types load their full tunable definition. Both views
			// take the quantity from outChangeQuantity.
			if (dataType == SimDataTypes.ResourceType)
			{
				simItemDef = new SimItemDefinition(dataType);
				simItemDef.id = (int)param.in_ItemDef_id;

				itemView = new ItemViewModel(simItemDef, InventoryTools.ItemDefIdToSimLootType(param.in_ItemDef_id), param.outChangeQuantity);
			}
			else
			{
				simItemDef = GameLoader.DataManager.GetTunableObjectOfType(
					dataType, (int)param.in_ItemDef_id, 1) as Lornetro.SimItemDefinition;
				itemView = new ItemViewModel(simItemDef, param.outChangeQuantity);
			}
			// Only icon and quantity are shown, because name and description are switched off
			// before Configure.
			pinpadElement.displayName = false;
			pinpadElement.displayDescription = false;
			pinpadElement.Configure(itemView, string.Empty , null, null);
		}

		grid.Reposition();
		grid.enabled = true;
		UIScrollView scroll = grid.GetComponent<UIScrollView>();
		// The scroll position is reset only when more than three rewards are listed.
		if(scroll != null && itemTxParams.Count > 3)
		{
			scroll.ResetPosition();
		}
		titleLabel.text = LocManager.Instance.GetLocString(locTitle);
		// Replaces nextDivisionName in the description with the reward row's divisionName.
		descLabel.text = LocManager.Instance.GetSubstitutedLocString(locDesc, new string[] { "nextDivisionName" }, new object[] { periodReward.divisionName }, true);
		btnLabel.text = LocManager.Instance.GetLocString(locButton);
	}

	//----------------------------------------------------------------------
	[RagTagButton("Claim_Btn")]
	public void OnClaimBtn()
	{
		// Actually claim it (this will have already simulated)
		BlackcombOnlineManager.Instance.Client.APVPClient.ClaimAPVPPeriodRewards();
		ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>().UpdateStaminaDisplay();

		for (int i = 0; i < listOflistElement.Count; i++)
		{
			// Detaching first takes the element out of the grid right away, because Destroy only
			// takes effect at the end of the frame. This way the Reposition below already leaves
			// it out.
			listOflistElement[i].gameObject.transform.parent = null;
			Destroy(listOflistElement[i].gameObject);
		}
		listOflistElement.Clear();
		grid.Reposition();

		ScreenManager.Instance.PopScreen<APvpRewardsPopup>();

		// The close action is not cleared, so it runs on every claim while it stays assigned.
		if(onCloseAPvpRewards != null)
		{
			onCloseAPvpRewards();
		}

	}

	//----------------------------------------------------------------------
	public void ConfigureLabels(string locTitle, string locDesc, string locButton)
	{
		// Only affects the labels when called before OnPush, which is where these keys are read.
		this.locTitle = locTitle;
		this.locDesc = locDesc;
		this.locButton = locButton;
	}

	#region IPopUpManager implementation

	//----------------------------------------------------------------------
	public System.Action GetOpenAction(string key)
	{
		return OpenScreen;
	}

	//----------------------------------------------------------------------
	private void OpenScreen()
	{
		ScreenManager.Instance.PushScreen<APvpRewardsPopup>();
	}

	//----------------------------------------------------------------------
	public void SetCloseAction(System.Action action)
	{
		onCloseAPvpRewards = action;
	}
	#endregion
}
