/*
 * Shows the end-of-match stars screen. It chooses between the star layout and a plain framed
 * title, and proceeds on its own unless a star reward is newly unlocked or locked. Proceed either
 * opens the box and loot popups or pushes GameRewardsScreen for a non-PvP match.
 */
using blackcomb.client.services.match;
using UnityEngine;

public class GameStarsScreen : BlackcombScreen
{
	public GameStarsGroup starsGroup;

	public Transform titleGroup;

	public GameObject backgroundFrame;

	private Vector3 titlePos;

	private UITweener[] objectiveLabelTweeners;

	public float proceedDelay = 0.5f;

	public bool ProceedToBoxReceivedScreen { get; set; }

	/// <summary>
	/// Caches the designed title position so OnPush can restore it after centering the title for
	/// matches without stars.
	/// </summary>
	private void Awake()
	{
		titlePos = titleGroup.localPosition;
	}

	public override void OnPush()
	{
		base.OnPush();
		// Without an account, both the layout choice and auto-proceed are skipped.
		if (!GameAccountManager.Exists)
		{
			return;
		}
		BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim>();
		// A tie, a missing quest, an event world or a regular dungeon shows the frame and centers
		// the title instead of the stars.
		if (blackUnitySim != null && blackUnitySim.IsGameTie() || (BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest == null || blackcomb.common.services.quest.BlackcombQuestValidator.IsEventWorld(BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest) || blackcomb.common.services.quest.BlackcombQuestValidator.IsRegularDungeon(BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest)))
		{
			backgroundFrame.SetActive(true);
			starsGroup.gameObject.SetActive(false);
			titleGroup.localPosition = Vector3.zero;
		}
		else
		{
			backgroundFrame.SetActive(false);
			starsGroup.gameObject.SetActive(true);
			titleGroup.localPosition = titlePos;
		}
		bool autoProceed = true;
		// Auto-proceed is cancelled when any star reward is NewlyUnlocked or Locked; otherwise
		// Proceed runs once the screen is on top and not transitioning, with proceedDelay passed
		// to the helper.
		if (BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest != null && !blackcomb.common.services.quest.BlackcombQuestValidator.IsEventWorld(BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest) && !blackcomb.common.services.quest.BlackcombQuestValidator.IsRegularDungeon(BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest) && BlackcombOnlineManager.Instance.Client.MatchClient.MatchEndInfo.StarRewards.Count > 0)
		{
			System.Collections.Generic.List<blackcomb.client.services.match.StarRewardResult> starRewards = BlackcombOnlineManager.Instance.Client.MatchClient.MatchEndInfo.StarRewards;
			for (int i = 0; i < starRewards.Count; i++)
			{
				if (starRewards[i].State == blackcomb.client.services.match.StarRewardState.NewlyUnlocked || starRewards[i].State == blackcomb.client.services.match.StarRewardState.Locked)
				{
					autoProceed = false;
					break;
				}
			}
		}
		if (autoProceed)
		{
			StartCoroutine(Coroutines.WaitForCondition(() => IsOnTop && !IsTransitioning, Proceed, proceedDelay));
		}
	}

	/// <summary>
	/// With ProceedToBoxReceivedScreen set, the loot popup's OK pops the box screen rather than
	/// continuing to rewards.
	/// </summary>
	public void Proceed()
	{
		if (ProceedToBoxReceivedScreen)
		{
			ScreenManager.Instance.PushScreen<BoxReceivedScreen>().proceedAction = delegate
			{
				LootResultScreenPopup lootResultScreenPopup = ScreenManager.Instance.PushScreen<LootResultScreenPopup>();
				lootResultScreenPopup.InitializeScreen(new System.Collections.Generic.List<blackcomb.common.services.loot.LootTableEvaluatorOutput> { BlackcombOnlineManager.Instance.Client.MatchClient.LootTableOutput }, false, StopAllConnections.REASON_ID, true);
				lootResultScreenPopup.SetOkAction(delegate
				{
					ScreenManager.Instance.PopScreen<BoxReceivedScreen>();
				});
			};
		}
		else
		{
			ScreenManager.Instance.PushScreen<GameRewardsScreen>().Setup(isPvp: false);
		}
	}
}
