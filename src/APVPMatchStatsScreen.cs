/*
 * Shows the end-of-match results for an async PVP match-up or revenge. OnPush fills the player and
 * opponent panels, the coin labels and the win-streak text from the match manager's MatchEndData,
 * and shows the coin count at its pre-match value. Once PresentMatchStats clears the waiting flag,
 * Update plays a timed sequence of gain, coin and streak animations and then marks the screen as
 * set up. A screen click before that jumps every animation to its end state. A click afterwards
 * calls Proceed, which unsubscribes the click handler and pushes the rewards screen once.
 */
using UnityEngine;
using Lornetro;
using online.common.services.itemtx;
using online.common.services;
using ItemDTO = online.common.services.itemtx.ItemInstanceDTO;
using TalviNia;
using System.Collections;
using blackcomb.common.services.asyncpvp;

public class APVPMatchStatsScreen : BlackcombScreen
{
	[SerializeField]private APVPStatePanel Player;
	[SerializeField]private APVPStatePanel Opponent;

	[SerializeField] private GameObject winStreakContainer;
	[SerializeField] private UILabel winStreakText;
	[SerializeField] private UILabel coinsText;
	[SerializeField] private UILabel coinsDelta;
	[SerializeField] private UITable coinsTable;
	[SerializeField] private UILabel vsLabel;
	[SerializeField] private UISteppedProgressBar streakProgressBar;
	[SerializeField] private VisualizeLabelChange labelFXHandler;

	private APVPMatchManager pvpMatchManager;
	private bool isProceeded;
	private bool isSetup;
	/// <summary>
	/// Starts true, so Update plays nothing and delayCounter does not advance until
	/// PresentMatchStats is called.
	/// </summary>
	private bool isWaitingForAnimation = true;
	private long ironCoinCount;
	private long ironCoinDelta;

	/// <summary>
	/// Seconds after the first animation frame at which the coin effect, the streak bar animation
	/// and the end of the sequence happen; Update compares each against delayCounter.
	/// </summary>
	private float firstDelay = 0.5f;
	private float secondDelay = 1f;
	private float thirdDelay = 2.5f;

	float delayCounter;
	private bool firstAnimationCalled;
	private bool secondAnimationCalled;
	private bool thirdAnimationCalled;

	private const int NextScreenDelay = 10;

//----------------------------------------------------------------------
	public override void OnPush()
	{
		base.OnPush();

		// If this is not a match-up or revenge, or no end data has arrived, the panels and labels
		// keep their prefab state and pvpMatchManager stays unset; only the click subscription
		// below still happens.
		if (Singleton<APVPMatchManager>.Instance.IsMatchUpOrRevenge && Singleton<APVPMatchManager>.Instance.MatchEndData != null)
		{
			pvpMatchManager = Singleton<APVPMatchManager>.Instance;
			AsyncPVPMatchEndResponse matchEndData = pvpMatchManager.MatchEndData;

			// Victory points gained or lost. For example, oldVP 1200 and newVP 1180 give -20,
			// which goes to the panel together with the old value.
			int deltaChange = matchEndData.newVP - matchEndData.oldVP;
			int deltaChangeOpponent = matchEndData.newVPOpponent - matchEndData.oldVPOpponent;

			string divisioniconName = string.Empty;
			string divisionName = string.Empty;

			//player
			//Grab the division for the user based on the data returned from the server (their new division)
			var playerDivision = GameLoader.DataManager.GetTunableObjectOfType(
					Lornetro.SimDataTypes.AsyncPVPPeriodRewardData, matchEndData.division, 1) as AsyncPVPPeriodRewardData;
			// If no division row is found, the panel gets empty icon and name strings.
			if (playerDivision != null)
			{
				divisioniconName = playerDivision.Icon_name;
				divisionName = playerDivision.Roman_name;
			}

			//cpu
			string opponentDivisioniconName = string.Empty;
			string opponentDivisionName = string.Empty;

			//Grab the division for the opponent based on the data returned from the server (their new division)
			var opponentDivision = GameLoader.DataManager.GetTunableObjectOfType(
					Lornetro.SimDataTypes.AsyncPVPPeriodRewardData, matchEndData.divisionOpponent, 1) as AsyncPVPPeriodRewardData;
			if (opponentDivision != null)
			{
				opponentDivisioniconName = opponentDivision.Icon_name;
				opponentDivisionName = opponentDivision.Roman_name;
			}

			Player.Setup(pvpMatchManager.CurrentUserDef.name,
										matchEndData.oldVP,
										deltaChange,
										divisioniconName,
										divisionName);

			Opponent.Setup(pvpMatchManager.TargetOpponent.name,
										 matchEndData.oldVPOpponent,
										 deltaChangeOpponent,
										 opponentDivisioniconName,
										 opponentDivisionName);

			// Coins
			ironCoinDelta = pvpMatchManager.MatchEndData.lootOutput != null && pvpMatchManager.MatchEndData.lootOutput.APVPCoin != null ? pvpMatchManager.MatchEndData.lootOutput.APVPCoin.Quantity : 0;

			// Set delta label
			coinsDelta.text = "+" + ironCoinDelta + "{ironCoin}";

			ItemDTO ivmIron = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3007);
			ironCoinCount = ivmIron.quantity;
			// Example: an inventory quantity of 120 after a 20-coin gain shows 100 here, and the
			// label effect in Update then animates from 100 by +20.
			ironCoinCount -= ironCoinDelta;  // set to previous value at first
			coinsText.text = ironCoinCount.ToString();

			// Set win streak
			winStreakText.text = pvpMatchManager.MatchEndData.streakCount.ToString();
		}

		isProceeded = false;
		// UICamera.onClick is a static event, and this subscription is removed only in Proceed.
		UICamera.onClick += OnClickScreen;
	}

	public void PresentMatchStats()
	{
		isWaitingForAnimation = false;

		// Starts the bar at the streak stored on the manager, so the later StepWithFX call can
		// animate from there to the new streak count.
		streakProgressBar.Value = pvpMatchManager.CurrentUserStreak;
	}

	void OnClickScreen(GameObject go)
	{
		// Before the sequence finishes, a click jumps to the end state instead of leaving. It
		// stops bar coroutines started from Update and shows the live coin quantity and the new
		// streak directly.
		if(!isSetup)
		{
			Player.SkipToEnd();
			Opponent.SkipToEnd();
			StopAllCoroutines();
			winStreakContainer.SetActive(true);
			ItemDTO ivmIron = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3007);
			coinsText.text = ivmIron.quantity.ToString();
			winStreakText.text = pvpMatchManager.MatchEndData.streakCount.ToString();
			streakProgressBar.Value = pvpMatchManager.MatchEndData.streakCount;
			isSetup = true;
		}
		else
		{
			Proceed();
		}
	}

	private IEnumerator GoToNextScreen()
	{
		const float waitTime = NextScreenDelay;

		while (!isProceeded)
		{
			yield return new WaitForSeconds(waitTime);
			Proceed();
		}
	}

	public void Proceed()
	{
		// While a tutorial is active, neither clicks nor the timer can leave this screen.
		if (BlackcombServiceLocator.IsRegistered<BlackcombTutorialManager>())
		{
			BlackcombTutorialManager tutMgr = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
			if (tutMgr.IsTutorialActive)
				return;
		}

		// This guard makes repeated calls harmless, so only one rewards screen is pushed.
		if (isProceeded)
			return;
		isProceeded = true;
		UICamera.onClick -= OnClickScreen;

		ScreenManager.Instance.PushScreen<GameRewardsScreen>().Setup(isPvp: true);
	}

	void Update()
	{
		// Repositioned every frame, before the waiting check, so the coin row's layout follows
		// changes to its label text.
		if (coinsTable != null)
			coinsTable.Reposition();

		if (isWaitingForAnimation == true)
			return;

		// Runs on the first frame after PresentMatchStats, when delayCounter is still 0.
		if (firstAnimationCalled == false)
		{
			Player.VisualizeGain();
			Opponent.VisualizeGain();

			firstAnimationCalled = true;
		}

		// delayCounter only grows after waiting ends. With the default delays, the coin effect
		// fires about 0.5 s and the streak bar about 1 s after the gains start.
		if (firstAnimationCalled == true && secondAnimationCalled == false && delayCounter >= firstDelay)
		{
			if (labelFXHandler != null)
				labelFXHandler.Play((int)ironCoinCount, (int)ironCoinDelta, false);

			secondAnimationCalled = true;
		}

		if (firstAnimationCalled == true && secondAnimationCalled == true && thirdAnimationCalled == false && delayCounter >= secondDelay)
		{
			if (pvpMatchManager.MatchEndData != null)
			{
				// A new streak count of 0 resets the bar with its effect. Any other count steps
				// the bar from the stored streak to the new count.
				if (pvpMatchManager.MatchEndData.streakCount == 0)
					StartCoroutine(streakProgressBar.ResetWithFx());
				else
					StartCoroutine(streakProgressBar.StepWithFX(pvpMatchManager.CurrentUserStreak, pvpMatchManager.MatchEndData.streakCount));
			}

			thirdAnimationCalled = true;
		}

		if (firstAnimationCalled == true && secondAnimationCalled == true && thirdAnimationCalled == true && delayCounter >= thirdDelay)
		{
			// From here on, a click goes to Proceed instead of skipping.
			isSetup = true;
		}

		delayCounter += Time.deltaTime;
	}
}
