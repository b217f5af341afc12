/*
 * Runs the in-match settings bar. While clickBlockedOverride is set, the settings, speed and
 * autoplay buttons only send a tutorial TAP event. Each frame, Update handles Escape and refreshes
 * the speed label when the time scale changes. In APVP matches it also passes CheckForDraw and
 * CheckForDefeat to BlackUnitySim as callbacks. Each check shows its popup once at one threshold
 * and forces the result at a later one, after which that check stops. Initialization waits for
 * AutoplayManager to be registered before syncing the autoplay look.
 */
using UnityEngine;
using System.Collections;
using Lornetro;
using TalviNia.Tags;
using online.common.services.photon;
using Game.UI;

public class SettingsWidget : MonoBehaviour
{
	[RagTag("Settings_Btn")]
	private UIButton settingsBtn = null;

	[RagTag("PlaySpeed_Btn")]
	private UIButton playSpeedBtn = null;

	[RagTag("AutoPlay_Btn")]
	private UIButton autoplayBtn = null;

	[RagTag ("Drawcall_Btn")]
	private UIButton drawcallBtn = null;

	[RagTag("PlaySprite")]
	private GameObject playSprite = null;

	[RagTag("PauseSprite")]
	private GameObject pauseSprite = null;

	[RagTag("AutoPlayEffect")]
	public GameObject autoplayEffect = null;

	[RagTag("Speed_Label")]
	private UILabel speedLabel = null;

	/// <summary>
	/// Resolved on first use and cached in aManager.
	/// </summary>
	public AutoplayManager APlayManager {
		get {
			if (aManager == null) {
				aManager = ServiceLocator.Get<AutoplayManager> ();
			}
			return aManager;
		}
	}

	private bool isInitialized = false;
	public bool clickBlockedOverride = false;
	private int killsCount = 0;
	private int turnsTaken = 0;
	private int turnsLeft = 0;
	/// <summary>
	/// The turn on which the game is declared a draw. It is lowered when a stretch without kills
	/// forces an early draw.
	/// </summary>
	private int actualDrawThreshold = APVPVars.autoDrawThreshold;
	private bool checkForDraw = true;
	private bool checkForDefeat = true;
	private bool isAutoDrawPopupShown = false;
	private bool isAutoDefeatPopupShown = false;

	/// <summary>
	/// Indexed by TimeManager.CurrentSpeedIndex, so it needs an entry for every speed step.
	/// </summary>
	private int[] timeSpeedLabelValues =
	{
		GlobalVars.GameplaySpeedLabel1,
		GlobalVars.GameplaySpeedLabel2,
		GlobalVars.GameplaySpeedLabel3,
		GlobalVars.GameplaySpeedLabel4,
		GlobalVars.GameplaySpeedLabel5,
	};

	private AutoplayManager aManager;
	private System.Action<int, int> cachedCheckForDraw;
	private System.Action<int> cachedCheckForDefeat;

	void OnEnable()
	{
		// Clearing the cached delegates makes Update rebuild them on its next frame.
		cachedCheckForDraw = null;
		cachedCheckForDefeat = null;
		if (!isInitialized) {
			StartCoroutine (WaitForAutoPlayManager ());
		}
	}

	/// <summary>
	/// True once a PausePopup exists and has started exiting. The popups and the settings screen
	/// are suppressed then.
	/// </summary>
	private bool CheckExitCalled()
	{
		PausePopup pscreen = ScreenManager.Instance.GetScreenInstance<PausePopup> ();
		return pscreen != null && pscreen.ExitCalled;
	}

	private void ShowDrawcallBtn() {
		if (drawcallBtn != null) {
			drawcallBtn.gameObject.SetActive (true);
		}
	}

	private void ShowDrawCallPopup()
	{
		if(!clickBlockedOverride && !ServiceLocator.Get<TimeManager>().IsPaused() && !CheckExitCalled())
		{
			AutoDrawOrDefeatPopupPayload payload = new AutoDrawOrDefeatPopupPayload ();
			payload.PopupType = PopupType.AutoDraw;
			payload.turnsLeft = this.turnsLeft;

			ScreenManager.Instance.PushScreen<AutoDrawOrDefeatPopup> ().Setup(payload);
		}
	}

	private void ShowDefeatCallPopup()
	{
		if(!clickBlockedOverride && !ServiceLocator.Get<TimeManager>().IsPaused() && !CheckExitCalled())
		{
			AutoDrawOrDefeatPopupPayload payload = new AutoDrawOrDefeatPopupPayload ();
			payload.PopupType = PopupType.AutoDefeat;
			// Seconds from the popup to the forced defeat. For example, a defeat threshold of 300
			// and a popup threshold of 240 give 60 s.
			payload.remainingTime = new System.TimeSpan(0, 0, APVPVars.autoDefeatThreshold - APVPVars.autoDefeatPopupThreshold);

			ScreenManager.Instance.PushScreen<AutoDrawOrDefeatPopup> ().Setup(payload);
		}
	}

	[RagTagButton("Drawcall_Btn")]
	public void OnDrawcall() {			
		ShowDrawCallPopup ();
	}

	private void DrawGame()
	{
		BlackcombServiceLocator.Get<BlackUnitySim>().LocalPlayerDraw();
	}

	private void DefeatGame()
	{
		BlackcombServiceLocator.Get<BlackUnitySim>().LocalPlayerDefeat();
	}

	private void CheckForDraw(int turnsTaken, int killsCount)
	{
		// Turns and kills counted since the last report with a kill. The baselines move only when
		// killsDiff is positive, so turnsDiff keeps growing through a stretch without kills.
		int turnsDiff = turnsTaken - this.turnsTaken;
		int killsDiff = killsCount - this.killsCount;
		bool forceDraw = turnsDiff >= APVPVars.noKillDrawButtonThreshold && killsDiff == 0;

		if (killsDiff > 0)
		{
			this.turnsTaken = turnsTaken;
			this.killsCount = killsCount;
		}

		// Taken once, either at drawButtonThreshold or when a stretch without kills forces a draw.
		// Example: with autoDrawThreshold 60 and a forced draw at turn 30, turnsLeft is min(30,
		// 10) = 10, so the draw comes at turn 40.
		if(!isAutoDrawPopupShown && (turnsTaken == APVPVars.drawButtonThreshold || forceDraw))
		{
			turnsLeft = APVPVars.autoDrawThreshold - turnsTaken;
			if (forceDraw)
			{
				turnsLeft = Mathf.Min (turnsLeft, 10);
				actualDrawThreshold = turnsTaken + turnsLeft;
			}
			ShowDrawcallBtn ();

			if (!isAutoDrawPopupShown) {
				UIScreen topScreen = ScreenManager.Instance.GetTopScreen ();
				// An open draw or defeat popup is popped first, so the new popup replaces it
				// instead of stacking on it.
				if (topScreen is AutoDrawOrDefeatPopup) {
					(topScreen as AutoDrawOrDefeatPopup).PopMe ();
				}
				isAutoDrawPopupShown = true; 
				ShowDrawCallPopup ();
			}
		} 
		else if(turnsTaken == actualDrawThreshold)
		{
			// Runs whenever the popup branch is not taken, but only on the report whose turn
			// equals actualDrawThreshold. Clearing checkForDraw then stops further reports.
			DrawGame();
			checkForDraw = false;
		}
	}

	private void CheckForDefeat(int timeSinceStart)
	{		
		// The popup needs a positive popup threshold. With zero or less, the popup never shows and
		// only the forced defeat can happen.
		if(!isAutoDefeatPopupShown && timeSinceStart >= APVPVars.autoDefeatPopupThreshold && APVPVars.autoDefeatPopupThreshold > 0 )
		{
			if (!isAutoDefeatPopupShown)
			{
				UIScreen topScreen = ScreenManager.Instance.GetTopScreen ();
				if (topScreen is AutoDrawOrDefeatPopup) {
					(topScreen as AutoDrawOrDefeatPopup).PopMe ();
				}
				isAutoDefeatPopupShown = true; 
				ShowDefeatCallPopup();
			}
		}
		else if(timeSinceStart >= APVPVars.autoDefeatThreshold)
		{
			// Fires on a report at or past autoDefeatThreshold whenever the popup branch is
			// skipped. Clearing checkForDefeat stops Update from asking again.
			DefeatGame();
			checkForDefeat = false;
		}
	}

	 
	[RagTagButton("Settings_Btn")]
	public void OnSettings()
	{
		if(!clickBlockedOverride)
		{
			if(!ServiceLocator.Get<TimeManager>().IsPaused() && !CheckExitCalled())
			{
				ScreenManager.Instance.PushScreen<PausePopup>();
			}
		}
		else
		{
			ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.TAP, string.Empty);
		}
	}

	[RagTagButton("AutoPlay_Btn")]
	public void OnAutoPlay()
	{
		if(!clickBlockedOverride)
		{
			// While a wave is initializing, the toggle flips WaveInitializingAutoplayState and
			// saves it. Otherwise ChangeState switches the state and the effect follows
			// NextAutoPlayState.
			if (APlayManager.waveInitializing)
			{
				APlayManager.WaveInitializingAutoplayState = !APlayManager.WaveInitializingAutoplayState;
				AutoplayManager.SaveAutoplaySettings(APlayManager.WaveInitializingAutoplayState);
				APlayManager.ChangeState(APlayManager.WaveInitializingAutoplayState);
				SetAutoPlayEffect(APlayManager.WaveInitializingAutoplayState);
			}
			else
			{
				APlayManager.ChangeState();
				SetAutoPlayEffect(APlayManager.NextAutoPlayState);
			}
			TimeManager.Instance.AdjustAutoplaySpeed(APlayManager.NextAutoPlayState);
		}
		else
		{
			ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.TAP, string.Empty);
		}
	}

	[RagTagButton("PlaySpeed_Btn")]
	public void OnPlaySpeed()
	{
		if(!clickBlockedOverride)
		{
			ServiceLocator.Get<TimeManager>().ChangeSpeed();
		}
		else
		{
			ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.TAP, string.Empty);
		}
	}

	public void Show(bool show, bool ignoreAutoPlay = false)
	{
		// Hide requests are ignored during autoplay unless ignoreAutoPlay is set. A show request
		// during an active replay becomes a hide.
		if (!ignoreAutoPlay && aManager != null && aManager.IsInAutoplay && !show) {
			return;
		}
		if(show && BlackcombServiceLocator.IsRegistered<BlackUnitySim>() && BlackcombServiceLocator.Get<BlackUnitySim>().IsReplayActive)
		{
			show = false;
		}
		gameObject.SetActive (show);
		if (show) {
			// The grid is repositioned after a show so the visible buttons are laid out again.
			GetComponent<UIGrid>().Reposition();
		}
	}

	public void ShowAutoPlayBtn(bool show)
	{		
		autoplayBtn.gameObject.SetActive (show);
		if (show) {
			GetComponent<UIGrid>().Reposition();
		}
	}

	public void ShowSettingsBtn(bool show)
	{
		settingsBtn.gameObject.SetActive(show);
		if (show) {
			GetComponent<UIGrid> ().Reposition ();
		}
	}

	public void SetAutoPlayEffect(bool activate)
	{
		playSprite.SetActive(!activate);
		pauseSprite.SetActive(activate);
		autoplayEffect.SetActive (activate);
	}

	public void ShowSpeed2xBtn(bool show)
	{
		playSpeedBtn.gameObject.SetActive(show);
		if (show) {
			GetComponent<UIGrid>().Reposition();
		}
	}

	/// <summary>
	/// Polls once per frame until AutoplayManager is registered, then marks the widget initialized
	/// so later enables skip this wait.
	/// </summary>
	IEnumerator WaitForAutoPlayManager()
	{
		while (!ServiceLocator.IsRegistered<AutoplayManager> ()) {
			yield return null;
		}
		isInitialized = true;
		actualDrawThreshold = APVPVars.autoDrawThreshold;
		SetAutoPlayEffect (APlayManager.NextAutoPlayState);
	}

	private float cachedTimeScale = -1f;
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && !ServiceLocator.Get<BlackcombTutorialManager>().TryHandleBackButton())
		{
			OnSettings();
		}

		float timeScale = TimeManager.Instance.GetTimeScale ();
		// The label is rebuilt only when the scale changes. The starting value of -1 makes the
		// first frame write it.
		if (cachedTimeScale != timeScale) {
			cachedTimeScale = timeScale;
			speedLabel.text = AuthenticatePhotonClientResponse.StopAllConnections ("", 6743) + timeSpeedLabelValues [TimeManager.Instance.CurrentSpeedIndex];
		}

		// Converting a method group allocates a delegate, so both delegates are built once and
		// reused by the per-frame calls.
		if (cachedCheckForDraw == null || cachedCheckForDefeat == null) {
			cachedCheckForDraw = CheckForDraw;
			cachedCheckForDefeat = CheckForDefeat;
		}
		if (APVPMatchManager.Instance.IsAPVPEnabled && checkForDraw) {
			BlackcombServiceLocator.Get<BlackUnitySim> ().CheckForDraw (cachedCheckForDraw);
		}
		if (APVPMatchManager.Instance.IsAPVPEnabled && checkForDefeat) {
			BlackcombServiceLocator.Get<BlackUnitySim> ().CheckForDefeat (cachedCheckForDefeat);
		}
	}
}
