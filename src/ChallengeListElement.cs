/*
 * Configure binds a challenge view model in several steps. It registers the tagged collection
 * under an id made from the collection tag and the challenge's definition id. It fills the labels
 * and progress bar, rebuilds the reward elements and sets the claim state. The local claimed flag
 * hides the claim button right after a claim, before the view model reports the challenge as
 * rewarded. onClaim tells the owner that a claim was made.
 */
using System;
using System.Collections.Generic;
using blackcomb.common.services.challenges;
using Lornetro;
using TalviNia.Tags;
using UnityEngine;

// Class: ChallengeListElement
//
// A challenge in a challenge list: its name, description, progress and
// rewards, and the claim button once it is complete, which marks it for its
// rewards (the challenges screen collects those marked as the player leaves it).
//
public class ChallengeListElement : MonoBehaviour
{
	[RagTag("Name_Label")] private UILabel nameLabel;
	[RagTag("Desc_Label")] private UILabel descLabel;
	[RagTag("Progress_Label")] private UILabel progressLabel;
	[RagTag("Progress_Bar")] private UIProgressBar progressBar;
	[RagTag("Rewards_Grid")] private UIGrid rewardsGrid;
	[RagTag("Claim_Btn")] private GameObject claimButton;
	[RagTag("Completed")] private GameObject completedMarker;

	[SerializeField] private GameObject rewardElementPrefab;

	public IChallengeViewModel viewModel;

	public event Action onClaim;

	private readonly List<ChallengeRewardElement> rewardElements = new List<ChallengeRewardElement>();

	private bool claimed;

	public void Configure(IChallengeViewModel viewModel, string collectionTag, Action<bool, ChallengeRewardElement> onPressHandler, Action<Vector2, ChallengeRewardElement> onDragHandler)
	{
		this.viewModel = viewModel;
		// Reset on each Configure so an element given a new challenge does not keep the earlier
		// claim.
		claimed = false;

		RagTagAssembler assembler = GetComponent<RagTagAssembler>();
		if (assembler != null && !string.IsNullOrEmpty(collectionTag))
		{
			// Each element's id is unique to its challenge; tag "Daily" with definition 42 gives
			// "Daily42".
			assembler.m_ID = collectionTag + viewModel.SimDefId;
			assembler.RegisterCollection();
		}

		if (nameLabel != null)
			nameLabel.text = viewModel.Name;
		if (descLabel != null)
			descLabel.text = viewModel.Description;
		if (progressLabel != null)
			progressLabel.text = string.Format("{0}/{1}", Mathf.Min(viewModel.ProgressViewValue, viewModel.GoalViewValue), viewModel.GoalViewValue);
		if (progressBar != null)
			progressBar.value = viewModel.NormalizedProgress;

		ConfigureRewards(onPressHandler, onDragHandler);
		UpdateClaimState();
	}

	private void ConfigureRewards(Action<bool, ChallengeRewardElement> onPressHandler, Action<Vector2, ChallengeRewardElement> onDragHandler)
	{
		// Destroys the previous reward elements before building new ones, so reconfiguring never
		// stacks rewards.
		foreach (ChallengeRewardElement element in rewardElements)
		{
			if (element != null)
				Destroy(element.gameObject);
		}
		rewardElements.Clear();

		// With no rewards, prefab or grid, the reward list stays empty.
		if (!viewModel.HasRewards || rewardElementPrefab == null || rewardsGrid == null)
			return;

		foreach (ChallengeItem reward in viewModel.Rewards)
		{
			// An item id missing from the database falls back to a resource definition with that
			// id.
			SimItemDefinition itemDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)reward.itemDefId) ?? new SimItemDefinition(SimDataTypes.ResourceType) { id = (int)reward.itemDefId };
			ChallengeRewardElement element = NGUITools.AddChild(rewardsGrid.gameObject, rewardElementPrefab).GetComponent<ChallengeRewardElement>();
			element.Configure(new ItemViewModel(itemDef, InventoryTools.ItemDefIdToSimLootType(reward.itemDefId), (int)reward.quantity), onPressHandler, onDragHandler);
			rewardElements.Add(element);
		}
		// Asks the NGUI grid to lay out its new children on its next update.
		rewardsGrid.repositionNow = true;
	}

	private void UpdateClaimState()
	{
		// Claimable means complete, not yet rewarded and not claimed here. The completed marker
		// shows when the challenge is rewarded or claimed, so the marker and the button never show
		// together.
		bool claimable = viewModel.IsComplete && !viewModel.IsRewarded && !claimed;
		if (claimButton != null)
			claimButton.SetActive(claimable);
		if (completedMarker != null)
			completedMarker.SetActive(viewModel.IsRewarded || claimed);
	}

	[RagTagButton("Claim_Btn")]
	public void OnClaimClick()
	{
		// Clicks on incomplete or already rewarded challenges are ignored.
		if (viewModel == null || !viewModel.IsComplete || viewModel.IsRewarded)
			return;

		blackcomb.client.services.challenges.ChallengesClient challenges = BlackcombOnlineManager.Instance.Client.ChallengesClient;
		// Each view model type is marked through its own client. A type matching none of the three
		// is sent to no client, but the element is still flagged as claimed below.
		if (viewModel is DailyChallengeViewModel)
			challenges.DailyChallengesClient.MarkQuestForRewardCollection(viewModel.ChallengeId);
		else if (viewModel is MissionChallengeViewModel)
			challenges.MissionChallengeClient.MarkQuestForRewardCollection(viewModel.ChallengeId);
		else if (viewModel is AchievementChallengeViewModel)
			challenges.AchievementsClient.MarkQuestForRewardCollection(viewModel.ChallengeId);
		claimed = true;
		UpdateClaimState();
		if (onClaim != null)
			onClaim();
	}
}
