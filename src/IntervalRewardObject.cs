/*
 * Displays one interval reward slot: a state from its StateCollection, a radial fill showing time
 * earned toward the next claim, and an optional earned effect. Configure must run before SetState,
 * because it caches the StateCollection and the reward definition that SetState and the fill rely
 * on. While the slot is marked current, LateUpdate refreshes the fill every frame.
 */
using blackcomb.common.services.inventory;
using LornetroOnlineManager = BlackcombOnlineManager;
using LornetroServiceLocator = BlackcombServiceLocator;
using LornetroTutorialManager = BlackcombTutorialManager;
using online.common.services.photon;
using UnityEngine;

[RequireComponent(typeof(StateCollection))]
public partial class IntervalRewardObject : MonoBehaviour
{
	[SerializeField, Tooltip("Uses radial fill to denote reward earned time elapsed.")]
	private UISprite radialSprite;
	[SerializeField]
	private GameObject rewardEarnedFX;

	private StateCollection stateCollection;
	private bool isCurrent;
	private Lornetro.SimIntervalRewardDefinition intervalDef;

	/// <summary>
	/// The component and the definition are fetched only on the first call; later calls only update
	/// isCurrent.
	/// </summary>
	public void Configure(bool isCurrent)
	{
		this.isCurrent = isCurrent;
		if (stateCollection == null)
		{
			stateCollection = GetComponent<StateCollection>();
		}
		if (intervalDef == null)
		{
			intervalDef = IntervalRewardHelper.GetIntervalRewardDefinition(GameLoader.DataManager, LornetroOnlineManager.Instance.DataVersionProvider, (int)rewardType);
		}
	}

	private void LateUpdate()
	{
		// Only the current slot tracks elapsed time live; the others keep the fixed fill SetState
		// gave them.
		if (isCurrent)
		{
			SetRadialSprite();
		}
	}

	public void SetState(bool isClaimable)
	{
		stateCollection.SetState(isClaimable ? AuthenticatePhotonClientResponse.StopAllConnections("", 9748) : AuthenticatePhotonClientResponse.StopAllConnections("", 9145), false);

		if (!isClaimable && isCurrent)
		{
			// Expected state before any reward has been earned.
			SetRadialSprite();
		}
		else if (!isClaimable)
		{
			// All reward objects set to non claimable initially before any time has elapsed.
			SetRadialSprite(0.0f);
		}
		else
		{
			// An unlocked reward whether it's current or not
			SetRadialSprite(1.0f);
		}

		if (rewardEarnedFX != null)
		{
			// The effect shows for a claimable slot. When a tutorial manager is registered, the
			// interval reward tutorial must also be completed; without one, claimability alone
			// decides.
			bool doAurasExist = isClaimable;
			if (LornetroServiceLocator.IsRegistered<LornetroTutorialManager>())
			{
				LornetroTutorialManager tutorialManager = LornetroServiceLocator.Get<LornetroTutorialManager>();

				int intervalRewardTutorialId = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.GetIntervalRewardTutorialId(rewardType);
				doAurasExist &= tutorialManager.IsTutorialCompleted(intervalRewardTutorialId);
			}

			rewardEarnedFX.SetActive(doAurasExist);
		}
	}

	/// <summary>
	/// A negative overriddenValue, the default -1, means the computed fraction is used, while 0 and
	/// 1 force empty and full. The fraction is computed even when it is overridden.
	/// </summary>
	private void SetRadialSprite(float overriddenValue = -1.0f)
	{
		// Set the radial sprite to match the fraction of time elapsed to next claim
		if (radialSprite != null)
		{
			double lastClaimedTime = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.GetLastClaimedTime(rewardType);
			float percentage = IntervalRewardHelper.CalculatePercentageEarnedForCurrent(intervalDef, LornetroOnlineManager.Instance.Client.DateTimeProvider.UtcNow, lastClaimedTime);
			radialSprite.fillAmount = overriddenValue >= 0.0f ? overriddenValue : percentage;
		}
	}
}
