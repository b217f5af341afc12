/*
 * Drives a row of interval reward slots with a countdown timer and a claim button. OnEnable wires
 * the button, the timer's time-up handlers and a login-success hook to Configure. Configure
 * recomputes accrued rewards, redraws the slots and resets the timer. A click either shows an info
 * popup or claims through the interval rewards manager with input disabled. On success it waits
 * and then shows a loot popup whose Continue button reconfigures everything; on failure it shows
 * an error popup, and input is enabled again in both cases.
 */
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using LornetroLoginFlow = BlackcombLoginFlow;
using LornetroOnlineManager = BlackcombOnlineManager;
using Lornetro.Events;
using online.common.services.photon;
using TalviNia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class IntervalRewardButton : MonoBehaviour
{
	[SerializeField]
	private IntervalRewardObject[] rewardObjects;
	[SerializeField]
	private UITimerMultiLabel timer;
	[SerializeField]
	private UILabel descLabel;
	[SerializeField]
	private UIButton claimBtn;
	[SerializeField, Tooltip("Gameobject that turns on and off when claim succeeds.")]
	private GameObject rewardPresentationSwitch;
	[SerializeField]
	private GameObject waitForServerSwitch;
	[SerializeField]
	private float lootDelaySec = 1.5f;

	private void OnEnable()
	{
		if (!Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.IsSatellite15Enabled)
		{
			this.gameObject.SetActive(false);
			return;
		}

		if (timer == null)
		{
			GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 6865));
			return;
		}

		if (claimBtn == null)
		{
			GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 6953));
		}
		
		// The Clear in OnDisable removes this delegate, so repeated enables do not stack click
		// handlers.
		claimBtn.onClick.Add(new EventDelegate(OnButtonClick));
		// Handlers run in subscription order, so the accrual count is updated before SetupTimer
		// reads RewardsAccrued.
		timer.OnTimeUp += Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.UpdateRewardAccrualCount;
		timer.OnTimeUp += SetupTimer;

		if (Singleton<LornetroLoginFlow>.Exists)
		{
			// Runs Configure again once player start succeeds, so values computed before login are
			// refreshed.
			Singleton<LornetroLoginFlow>.Instance.onPlayerStartSucceed += Configure;
		}

		if (rewardPresentationSwitch != null)
		{
			rewardPresentationSwitch.SetActive(false);
		}
		if (waitForServerSwitch != null)
		{
			waitForServerSwitch.SetActive(false);
		}

		Configure();
	}

	private void OnDisable()
	{
		if (claimBtn != null)
		{
			claimBtn.onClick.Clear();
		}
		if (timer != null)
		{
			if (Singleton<SpecialOffersManager>.Exists)
			{
				// Removing this handler needs the manager instance, so that step is skipped when
				// the singleton no longer exists; SetupTimer is removed either way.
				timer.OnTimeUp -= Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.UpdateRewardAccrualCount;
			}
			timer.OnTimeUp -= SetupTimer;
		}
		if (Singleton<LornetroLoginFlow>.Exists)
		{
			Singleton<LornetroLoginFlow>.Instance.onPlayerStartSucceed -= Configure;
		}
	}

	private void Configure()
	{
		// Accrual is recalculated first because both ConfigureRewards and SetupTimer read
		// RewardsAccrued.
		Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.CalculateRewardsAccrued(rewardType);
		ConfigureRewards();
		SetupTimer();
	}

	private void SetupTimer()
	{
		Lornetro.SimIntervalRewardDefinition intervalDef = IntervalRewardHelper.GetIntervalRewardDefinition(GameLoader.DataManager, LornetroOnlineManager.Instance.DataVersionProvider, (int)rewardType);
		if (intervalDef == null)
		{
			// With no definition for this reward type, the whole button hides.
			this.gameObject.SetActive(false);
			return;
		}

		int rewardsAccrued = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.RewardsAccrued;
		// A notification is scheduled only while accrual is below the definition's cap.
		if (rewardsAccrued < intervalDef.accrualMax)
		{
			Singleton<NotificationService>.Instance.ScheduleS15Notification();
		}
		// The target time has to be calculated before NextClaimTime is copied into the timer.
		Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.CalculateTargetTimeForCountdown(rewardType);
		timer.TargetTime = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.NextClaimTime;
		// With at least one reward waiting, the description switches to a fixed localized string,
		// the countdown labels are hidden and the slots are redrawn; otherwise the description
		// shows the definition's localized name.
		if (rewardsAccrued > 0)
		{
			descLabel.text = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 8770));
			timer.ShowLabels(false);
			ConfigureRewards();
		}
		else
		{
			descLabel.text = LocManager.Instance.GetLocString(intervalDef.name);
		}
	}

	private void ConfigureRewards()
	{
		if (rewardObjects != null)
		{
			int rewardsAccrued = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.RewardsAccrued;
			// Slot i is current when i equals the accrued count and claimable when i is below it.
			// With 2 accrued and 4 slots, slots 0 and 1 are claimable, slot 2 is current and slot
			// 3 is neither. Configure runs before SetState because SetState relies on what
			// Configure caches.
			for (int i = 0; i < rewardObjects.Length; i++)
			{
				rewardObjects[i].Configure(i == rewardsAccrued);
				rewardObjects[i].SetState(i < rewardsAccrued);
			}
		}
	}

	public void OnButtonClick()
	{
		// With nothing to claim, an info popup is shown and input stays enabled.
		if (Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.RewardsAccrued <= 0)
		{
			ScreenManager.Instance.PushScreen<InfoPopup>(AuthenticatePhotonClientResponse.StopAllConnections("", 8115));
		}
		else
		{
			if (waitForServerSwitch != null)
			{
				waitForServerSwitch.SetActive(true);
			}

			// Input stays disabled until PresentRewards or HandleFailure enables it again.
			ScreenManager.Instance.DisableInput();
			Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.MarkTutorialComplete(rewardType);
			Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.ClaimRewards(rewardType, OnClaimSuccess, OnClaimFailure);
		}

		Dictionary<string, string> meta = MetaHelper.GetMetaMap(LornetroOnlineManager.Instance.Client.PlayerClient.Player.meta);
		string retVal = string.Empty;
		// This check runs after either branch. While the player's meta map lacks the looked-up
		// key, each click reports a first interaction, and a successful report raises an event on
		// the event bus.
		if (!meta.TryGetValue(AuthenticatePhotonClientResponse.StopAllConnections("", 8759), out retVal))
		{
			Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.MarkFirstInteraction(rewardType, OnMarkInteractionSuccess);
		}
	}

	private void OnMarkInteractionSuccess()
	{
		Singleton<EventBus>.Instance.Send<IntervalRewardFirstInteractionEvent>(new IntervalRewardFirstInteractionEvent(rewardType));
	}

	private void OnClaimSuccess(blackcomb.common.services.loot.LootTableEvaluatorOutput rewardLoot)
	{
		if (waitForServerSwitch != null)
		{
			waitForServerSwitch.SetActive(false);
		}
		StartCoroutine(PresentRewards(rewardLoot));
	}

	IEnumerator PresentRewards(LootTableEvaluatorOutput rewardLoot)
	{
		if (rewardPresentationSwitch != null)
		{
			rewardPresentationSwitch.SetActive(true);
			rewardPresentationSwitch.SetActive(false);
		}

		// Input is still disabled during this delay, 1.5 seconds by default, so nothing can be
		// tapped before the loot popup appears.
		yield return new WaitForSeconds(lootDelaySec);

		ScreenManager.Instance.PushScreen<LootResultScreenPopup>().InitializeScreen(rewardLoot, "Continue", 
			() =>
			{
				// Continue redraws the slots and timer from the post-claim state, then tells the
				// manager that the rewards were shown.
				Configure();
				Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.OnRewardsShown();
			});
		ScreenManager.Instance.EnableInput();
	}

	private void OnClaimFailure(string description, string errorStr)
	{
		if (waitForServerSwitch != null)
		{
			waitForServerSwitch.SetActive(false);
		}
		HandleFailure(description, errorStr);
	}

	private void HandleFailure(string description, string errorStr)
	{
		ScreenManager.Instance.PushScreen<GenericPopupOne>()
			.FillWithErrorCode(errorStr, description, AuthenticatePhotonClientResponse.StopAllConnections("", 6102));
		// Input disabled at claim time is enabled again here on the failure path.
		ScreenManager.Instance.EnableInput();
	}
}
