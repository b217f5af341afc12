/*
 * Runs the in-battle HUD: screen fades, the energy and special meters, action buttons, target
 * pickers, info bars, kickers and tooltips, and the hand-off to the next screen when a match ends.
 * Initialize registers the screen with GameplayServiceLocatorHelper and builds the interaction
 * debug view, and InitializeComponents later seeds the special bars from the sim. HUD display goes
 * through EnableHudUI. It starts a coroutine that waits for the opponent, the referee, animations
 * and cutscenes before showing anything, and DisableHudUI stops that coroutine. Override flags set
 * by SetEnabledOverride block later show requests for their element. Update eases meter alpha and
 * special bar values toward targets that the other methods only store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using Lornetro.Events;
using blackcomb.client;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.inventory;
using blackcomb.common.services.players;
using common.x.tinyjson;
using DG.Tweening;
using DG.Tweening.Core;
using online.common.services.photon;
using PathologicalGames;
using GARLETOR;
using TalviNia.Tags;
using UnityEngine;
using Game.UI;

public partial class GameplayScreen : UIScreen
{
  /// <summary>
  /// Panel controller that receives every health, armor, status-icon and info-bar call made by this
  /// screen.
  /// </summary>
  [SerializeField]
  private InfoPanelController infobars;

  /// <summary>
  /// FlashScreen toggles this object off and on.
  /// </summary>
  [RagTag("ScreenFlashPerfect")]
  public GameObject screenFlashPerfect;

  [RagTag("ScreenFlash")]
  public GameObject screenFlash;

  [RagTag("Interactions_Hint")]
  public InteractionHintInstance interactionHintInstance;

  /// <summary>
  /// Parent for the interaction visualisation that Initialize instantiates.
  /// </summary>
  [RagTag("Interactions_Debug")]
  private GameObject interactionsDebug;

  [RagTag("BattleHud")]
  private BattleHud battleHud;

  [RagTag("Time_Period_Bar")]
  private TimeShiftIndicator timeShiftUI;

  [RagTag("CutScene_Manager")]
  private CutSceneManager csManager;

  [RagTag("LetterBoxEffect")]
  private LetterBoxEffect letterBoxEffect;

  [RagTag("SettingsWidget")]
  private SettingsWidget settingsWidget;

  [RagTag("ReplayWidget")]
  private ReplayWidget replayWidget;

  [RagTag("Objectives")]
  private ObjectiveNotificationManager objectiveNotificationManager;
  /// <summary>
  /// Override flags start true. Once SetEnabledOverride sets one false, the matching Show method
  /// returns early on a show request, while hide requests still go through.
  /// </summary>
  private bool IsEnabledOverride_ShowHudUI = true;
  private bool IsEnabledOverride_SettingsButton = true;
  private bool IsEnabledOverride_AutoPlayButton = true;
  private bool IsEnabledOverride_Speed2xButton = true;
  private bool IsEnabledOverride_EnergyBarPlayer = true;
  private bool IsEnabledOverride_EnergyBarEnemy = true;
  private bool IsEnabledOverride_SpecialBarPlayer = true;
  private bool IsEnabledOverride_SpecialBarEnemy = true;
  /// <summary>
  /// Cached in Initialize so that Update fades the settings widget at the same alpha as the meters.
  /// </summary>
  private UIWidget settingsUIWidget;

  [RagTag("Player_Avatar_Container")]
  private PlayerSwapper playerSwapper;
  /// <summary>
  /// Dimmed alpha applied by FadeDownMeters(true). The next field is the target that Update eases
  /// the meters widget toward, for example 1 while the HUD is active and 0.35 after it is disabled
  /// with fading.
  /// </summary>
  public float energyAndSpecialAlpha = 0.35f;
  public float finalEnergyAndSpecialAlpha = 1f;

  [RagTag("BackgroundFade")]
  private UISprite backgroundFade;

  [RagTag("EnergyValuePlayer")]
  private UILabel playerEnergyLabel;

  [RagTag("EnergyValueEnemy")]
  private UILabel enemyEnergyLabel;

  [RagTag("EnergyBarPlayer")]
  private GameObject energyBarPlayer;

  [RagTag("EnergyBarEnemy")]
  private GameObject energyBarEnemy;

  [RagTag("specialBar_player")]
  private UIProgressBar playerSpecialProgress;

  [RagTag("specialBar_enemy")]
  private UIProgressBar enemySpecialProgress;

  [RagTag("specialBarActiveVFX_player")]
  private GameObject playerSpcBarActiveVFXObj;

  [RagTag("specialBarActiveVFX_enemy")]
  private GameObject enemySpcBarActiveVFXObj;

  [RagTag("SpecialVFX_locator_player")]
  private GameObject playerSpclBarVFXObj;

  [RagTag("SpecialVFX_locator_enemy")]
  private GameObject enemySpclBarVFXObj;

  [RagTag("EnergyAndSpecialBarsWidget")]
  private UIWidget energyAndSpecialBarsWidget;
  /// <summary>
  /// An all-zero color means no color has been captured yet. EnableSpecialActiveTween stores the
  /// player bar's foreground color here and restores it once a full bar stops pulsing.
  /// </summary>
  private Color specialOriginalColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

  [RagTag("UIWidgetsContainer")]
  private UIWidget widgets;
  /// <summary>
  /// Read every frame by Update through SpecialBarVFX, which shows and moves each bar's VFX locator
  /// while its flag is true.
  /// </summary>
  private bool playerSpecialParticlesEnabled;
  private bool enemySpecialParticlesEnabled;
  /// <summary>
  /// Foreground width of the player special bar, captured in UpdateEnableHudUI. With width 200 and
  /// a bar value of 0.5, the player locator sits at x = 100 and the enemy locator at x = -100.
  /// </summary>
  private float maxSpecialVFXPos;
  public PlayAudioSource GameWinStingerAudio;
  public PlayAudioSource GameOverStingerAudio;
  public PlayAudioSource furyGenerateAudio;
  private InteractionVisualisation interactionVisualisation;
  /// <summary>
  /// Set by SetActionButtonState. UpdateEnableHudUI shows action buttons only while this is true.
  /// </summary>
  private bool allowTogglingButtons = true;
  /// <summary>
  /// Handle of the running UpdateEnableHudUI. While it is non-null, EnableHudUI ignores new
  /// requests unless forced. The coroutine clears it when it finishes, and DisableHudUI clears it
  /// when it stops the coroutine.
  /// </summary>
  private Coroutine enableHudCoroutine;
  /// <summary>
  /// Targets in the range 0..1 set by UpdateSpecialBar. Update lerps the visible bars toward them,
  /// and EnableSpecialActiveTween reads them.
  /// </summary>
  private float finalPlayerSpecialProgress;
  private float finalEnemySpecialProgress;
  /// <summary>
  /// True once UpdateEnableHudUI has shown the HUD, false after DisableHudUI. It gates
  /// UpdateAgentVisualComponents and, outside autoplay, objective notifications.
  /// </summary>
  private bool isHudUIActive;
  private CharacterStatusTooltip characterTooltip;
  /// <summary>
  /// Changed by the fade coroutines and by the completion callbacks of the ToggleScreenGamePlay
  /// tweens.
  /// </summary>
  private bool isVisible;
  private TextKickers kickers;
  private BlackUnitySim unitySim;
  private GameplayInputManager inputManager;
  private TimeShifter _timeShifter;
  /// <summary>
  /// Set true by Initialize and cleared by InitializeComponents after the special bars are seeded.
  /// </summary>
  public bool initializeComponents;

  public InfoPanelController InfoPanelController
  {
    get
    {
      return this.infobars;
    }
  }

  public ReplayWidget ReplayWidget
  {
    get
    {
      return this.replayWidget;
    }
  }

  public SettingsWidget _settingsWidget
  {
    get
    {
      return this.settingsWidget;
    }
  }

  public PlayerSwapper Swapper
  {
    get
    {
      return this.playerSwapper;
    }
  }

  public bool IsEnabledCharacterTooltip { get; set; }

  public bool CharacterTooltipShowModifiers { get; set; }

  public bool IsVisible
  {
    get
    {
      return this.isVisible;
    }
  }

  public TextKickers Kickers
  {
    get
    {
      return this.kickers;
    }
  }

  /// <summary>
  /// Resolved from the service locator on first use, or again after Unity has destroyed the cached
  /// object. DisableHudUI, ShowSpecialMeters and other methods read the unitySim field directly, so
  /// they rely on this getter having filled it earlier.
  /// </summary>
  private BlackUnitySim UnitySim
  {
    get
    {
      if ((UnityEngine.Object) this.unitySim == (UnityEngine.Object) null)
        this.unitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
      return this.unitySim;
    }
  }

  private GameplayInputManager InputManager
  {
    get
    {
      if ((UnityEngine.Object) this.inputManager == (UnityEngine.Object) null)
        this.inputManager = GameplayServiceLocatorHelper.Get<GameplayInputManager>();
      return this.inputManager;
    }
  }

  public TimeShifter TimeShifter
  {
    get
    {
      if ((UnityEngine.Object) this._timeShifter == (UnityEngine.Object) null)
        this._timeShifter = GameplayServiceLocatorHelper.Get<TimeShifter>();
      return this._timeShifter;
    }
  }

  public BattleHud BattleHud
  {
    get
    {
      return this.battleHud;
    }
  }

  /// <summary>
  /// Unity resumes this coroutine each frame until GameLoader reports completion.
  /// </summary>
  private IEnumerator Start()
  {
    while (!GameLoader.isComplete)
      yield return (object) null;
  }

  public override void Initialize()
  {
    // Marks the special bars as not yet seeded; InitializeComponents clears the flag.
    this.initializeComponents = true;
    base.Initialize();
    // Registers this screen so other gameplay code can reach it through
    // GameplayServiceLocatorHelper.
    GameplayServiceLocatorHelper.Register<GameplayScreen>(this);
    this.kickers = this.GetComponentInChildren<TextKickers>(true);
    this.IsEnabledCharacterTooltip = true;
    // The interaction visualisation is instantiated into the active airlock and reparented under
    // the debug container. Scale and position are reset so it sits at the parent's origin.
    GameObject gameObject = Singleton<BlackLoadingAirLocks>.Instance.InstantiateIntoMainActiveAirlock(AuthenticatePhotonClientResponse.StopAllConnections("", 9415), (Transform) null) as GameObject;
    gameObject.transform.parent = this.interactionsDebug.transform;
    gameObject.transform.localScale = Vector3.one;
    gameObject.transform.localPosition = Vector3.zero;
    this.interactionVisualisation = gameObject.GetComponent<InteractionVisualisation>();
    // Stays hidden until ShowInteractionDebug is called.
    this.interactionVisualisation.Hide();
    this.interactionHintInstance.gameObject.SetActive(false);
    // The fade sprite is activated opaque here so FadeFromBlack has something to fade away.
    this.backgroundFade.gameObject.SetActive(true);
    this.csManager.Initialize();
    this.replayWidget.Show(false);
    this.settingsUIWidget = this.settingsWidget.GetComponent<UIWidget>();
    this.ShowMenuBtn(false, false);
    // The app state passed in depends on whether the async PvP manager is in a normal match.
    if (Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchManager.APVPMatchState.NormalMatch)
      AppState.ChangeAppState(AuthenticatePhotonClientResponse.StopAllConnections("", 5502));
    else
      AppState.ChangeAppState(AuthenticatePhotonClientResponse.StopAllConnections("", 6396));
  }

  /// <summary>
  /// Must be run with StartCoroutine. With the default delay the fade starts after 0.5 s and
  /// isVisible turns true about 2 s after the start, because of the fixed 1.5 s wait after the
  /// tween begins.
  /// </summary>
  public IEnumerator FadeFromBlack(float waitForSeconds = 0.5f)
  {
    yield return (object) new WaitForSeconds(waitForSeconds);
    this.backgroundFade.GetComponent<TweenAlpha>().PlayForward();
    yield return (object) new WaitForSeconds(1.5f);
    this.isVisible = true;
  }

  /// <summary>
  /// Visibility is cleared at once, before the reverse tween has made the screen dark.
  /// </summary>
  public IEnumerator FadeToBlack(float waitForSeconds = 0.5f)
  {
    this.isVisible = false;
    this.backgroundFade.GetComponent<TweenAlpha>().PlayReverse();
    yield return (object) new WaitForSeconds(waitForSeconds);
  }

  /// <summary>
  /// A win plays only the win stinger and a loss plays only the game-over stinger. Either is
  /// skipped silently when its audio source is not assigned.
  /// </summary>
  public void TriggerStingerAudio(bool isWin)
  {
    if (isWin && (UnityEngine.Object) this.GameWinStingerAudio != (UnityEngine.Object) null)
      this.GameWinStingerAudio.TriggerAudio();
    if (isWin || !((UnityEngine.Object) this.GameOverStingerAudio != (UnityEngine.Object) null))
      return;
    this.GameOverStingerAudio.TriggerAudio();
  }

  /// <summary>
  /// Requires the sim to have its SimManager ready, since it reads both factions' current special
  /// points.
  /// </summary>
  public void InitializeComponents()
  {
    this.battleHud.Initialize(this.UnitySim);
    FactionType playerFaction = this.UnitySim.SimManager.GetPlayerFaction();
    int playerSpecialPoints = this.UnitySim.SimManager.GetPlayerChallengerByFaction(playerFaction, false).specialPoints;
    // Zeroing the bar first makes Update animate it up from empty to the current points.
    // UpdateSpecialBar only sets the target.
    this.playerSpecialProgress.value = 0.0f;
    this.UpdateSpecialBar(playerFaction, playerSpecialPoints);
    FactionType opponentFaction = this.UnitySim.SimManager.GetOpponentFaction();
    int opponentSpecialPoints = this.UnitySim.SimManager.GetPlayerChallengerByFaction(opponentFaction, false).specialPoints;
    this.enemySpecialProgress.value = 0.0f;
    this.UpdateSpecialBar(opponentFaction, opponentSpecialPoints);
    this.initializeComponents = false;
    // Particles stay off until ShowSpecialMeters turns them on, even though UpdateSpecialBar has
    // already run.
    this.playerSpecialParticlesEnabled = false;
    this.enemySpecialParticlesEnabled = false;
  }

  /// <summary>
  /// Removing the listener here also covers the case where the screen is destroyed while still
  /// pushed.
  /// </summary>
  protected override void OnDestroy()
  {
    this.RemoveListeners();
    base.OnDestroy();
  }

  private void AddListeners()
  {
    // This is a static event, so the subscription outlives the screen until RemoveListeners runs.
    // Removal with a new delegate works because delegates compare equal when their target and
    // method match.
    TimeShifter.TimeShiftedEvent += new Action<SimTimePeriods>(this.OnTimeShift);
  }

  private void RemoveListeners()
  {
    TimeShifter.TimeShiftedEvent -= new Action<SimTimePeriods>(this.OnTimeShift);
  }

  /// <summary>
  /// Along with unsubscribing, drops any queued objective notifications so they do not show on a
  /// later push.
  /// </summary>
  public override void OnPop()
  {
    this.RemoveListeners();
    base.OnPop();
    this.objectiveNotificationManager.ClearNotificationQueue();
  }

  public override void OnPush()
  {
    base.OnPush();
    this.AddListeners();
  }

  private void ShowLoadingScreen()
  {
    ScreenManager.Instance.PushScreen<LoadingScreen>();
  }

  /// <summary>
  /// Each overlay is hidden only if the ScreenManager currently reports it.
  /// </summary>
  public void ClearLoadingScreen()
  {
    if ((bool) ((UnityEngine.Object) ScreenManager.Instance.GetScreenOverlay<LoadingScreen>()))
      ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
    if (!(bool) ((UnityEngine.Object) ScreenManager.Instance.GetScreenOverlay<SceneLoadingScreen>()))
      return;
    ScreenManager.Instance.HideScreenOverlay<SceneLoadingScreen>();
  }

  /// <summary>
  /// Converts a world point into a UIRoot-space offset from the screen centre.
  /// </summary>
  public Vector3 WorldToUIPosition(Vector3 worldPos)
  {
    Vector3 vector3 = CameraManager.Instance.currentCamera.WorldToScreenPoint(worldPos);
    // Scale maps pixels to UIRoot units. For example, a manualHeight of 720 on a 1080-pixel screen
    // gives 0.667.
    float uiScale = (float) ((UnityEngine.Component) this).GetComponentInParent<UIRoot>().manualHeight / (float) Screen.height;
    vector3.x -= (float) Screen.width * 0.5f;
    vector3.y -= (float) Screen.height * 0.5f;
    vector3.z = 0.0f;
    // Worked example on a 1920x1080 screen with that scale: screen point (1440, 810) minus the
    // centre (960, 540) gives (480, 270), and scaling gives (320, 180).
    vector3 *= uiScale;
    return vector3;
  }

  /// <summary>
  /// Turning an element off hides it at once: buttons by calling their Show method with false,
  /// meters through ShowEnergyMeters or ShowSpecialMeters. Turning a meter back on only clears the
  /// flag, so the meter stays hidden until the next show call.
  /// </summary>
  public void SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes elementType, bool isEnabled)
  {
    switch (elementType)
    {
      case GameplayScreen.GameplayScreenElementTypes.AllHUD:
        // AllHUD stores the flag and also applies the same value to the target picker's own
        // override.
        if (!isEnabled)
        {
          this.IsEnabledOverride_ShowHudUI = true;
          this.InputManager.TargetPicker.IsEnabledOverride = true;
        }
        this.IsEnabledOverride_ShowHudUI = isEnabled;
        this.InputManager.TargetPicker.IsEnabledOverride = isEnabled;
        break;
      case GameplayScreen.GameplayScreenElementTypes.MenuButton:
        if (!isEnabled)
          this.IsEnabledOverride_SettingsButton = true;
        this.IsEnabledOverride_SettingsButton = isEnabled;
        this.ShowSettingsBtn(isEnabled);
        break;
      case GameplayScreen.GameplayScreenElementTypes.AutoPlayButton:
        if (!isEnabled)
          this.IsEnabledOverride_AutoPlayButton = true;
        this.IsEnabledOverride_AutoPlayButton = isEnabled;
        this.ShowAutoPlayBtn(isEnabled);
        this._settingsWidget.SetAutoPlayEffect(isEnabled);
        break;
      case GameplayScreen.GameplayScreenElementTypes.Speed2xButton:
        if (!isEnabled)
          this.IsEnabledOverride_Speed2xButton = true;
        this.IsEnabledOverride_Speed2xButton = isEnabled;
        this.ShowSpeed2xButton(isEnabled);
        break;
      // The meter cases hide with the flag still true, so the hide call is never blocked, then
      // store the new value.
      case GameplayScreen.GameplayScreenElementTypes.EnergyBarPlayer:
        if (!isEnabled)
        {
          this.IsEnabledOverride_EnergyBarPlayer = true;
          this.ShowEnergyMeters(FactionType.Team1, false);
        }
        this.IsEnabledOverride_EnergyBarPlayer = isEnabled;
        break;
      case GameplayScreen.GameplayScreenElementTypes.EnergyBarEnemy:
        if (!isEnabled)
        {
          this.IsEnabledOverride_EnergyBarEnemy = true;
          this.ShowEnergyMeters(FactionType.Team2, false);
        }
        this.IsEnabledOverride_EnergyBarEnemy = isEnabled;
        break;
      case GameplayScreen.GameplayScreenElementTypes.SpecialBarPlayer:
        if (!isEnabled)
        {
          this.IsEnabledOverride_SpecialBarPlayer = true;
          this.ShowSpecialMeters(FactionType.Team1, false);
        }
        this.IsEnabledOverride_SpecialBarPlayer = isEnabled;
        break;
      case GameplayScreen.GameplayScreenElementTypes.SpecialBarEnemy:
        if (!isEnabled)
        {
          this.IsEnabledOverride_SpecialBarEnemy = true;
          this.ShowSpecialMeters(FactionType.Team2, false);
        }
        this.IsEnabledOverride_SpecialBarEnemy = isEnabled;
        break;
    }
  }

  public void OnActionButtonClick()
  {
    this.ShowMenuBtn(false, false);
  }

  public void ShowMenuBtn(bool show, bool ignoreAutoplay = false)
  {
    this.settingsWidget.Show(show, ignoreAutoplay);
  }

  /// <summary>
  /// A show request is refused while the override is off; a hide request always reaches the
  /// settings widget.
  /// </summary>
  public void ShowAutoPlayBtn(bool show)
  {
    if (!this.IsEnabledOverride_AutoPlayButton && show)
      return;
    this.settingsWidget.ShowAutoPlayBtn(show);
  }

  public void ShowSpeed2xButton(bool show)
  {
    if (!this.IsEnabledOverride_Speed2xButton && show)
      return;
    this.settingsWidget.ShowSpeed2xBtn(show);
  }

  public void ShowSettingsBtn(bool show)
  {
    if (!this.IsEnabledOverride_SettingsButton && show)
      return;
    this.settingsWidget.ShowSettingsBtn(show);
  }

  /// <summary>
  /// After a time period change, refreshes the battle HUD for the currently selected ally.
  /// </summary>
  private void OnTimeShift(SimTimePeriods timePeriod)
  {
    this.battleHud.OnTimeShift(this.UnitySim.GetSelectedVisualAllyAgent());
  }

  /// <summary>
  /// Only the current player's agent, and only while the HUD is active, changes the time shifter,
  /// tooltips, action buttons and swapper. Passive abilities are refreshed for every agent.
  /// </summary>
  public void UpdateAgentVisualComponents(VisualPlayerAgent agent)
  {
    if (this.isHudUIActive && agent.isCurrentPlayer)
    {
      // The time shifter is enabled only when the agent's Present-period definition is of type
      // Eddie; any other type disables both the shifter and its bar.
      if (agent.GetSimObject().GetCurrentCharacterDefinition(SimTimePeriods.Present).agentType == SimAgentTypes.Eddie)
      {
        this.timeShiftUI.Disabled = false;
        this.TimeShifter.Enable();
      }
      else
      {
        this.timeShiftUI.Disabled = true;
        this.TimeShifter.Disable();
      }
      this.battleHud.CloseAllToolTips();
      this.battleHud.UpdateActionButtons(agent, false);
      this.playerSwapper.ConfigureSwapper(agent, true);
    }
    this.battleHud.UpdatePassiveAbilities(agent);
  }

  public void UpdateActionButtons(VisualPlayerAgent agent)
  {
    this.battleHud.UpdateActionButtons(agent, false);
  }

  public void UpdateResourceMeters()
  {
    this.ShowEnergyMeters(FactionType.Team1, true);
    this.ShowEnergyMeters(FactionType.Team2, true);
    this.ShowSpecialMeters(FactionType.Team1, true);
    this.ShowSpecialMeters(FactionType.Team2, true);
  }

  /// <summary>
  /// Waits in a fixed order for four things before showing the HUD: the opponent challenger to be
  /// alive, the referee to wait for actions, every agent to leave the Animating state, and the
  /// letterbox and cutscenes to end. Callers go through EnableHudUI.
  /// </summary>
  public IEnumerator UpdateEnableHudUI(int currentChallengerId, bool isSpecialActivate, bool forceUpdate = false)
  {
    float waitTime = 0.0f;
    FactionType opponentFaction = this.UnitySim.SimManager.GetOpponentFaction();
    // Each wait loop adds Time.unscaledDeltaTime to waitTime and logs the running total, so the
    // log shows real elapsed seconds even when the time scale changes.
    while (!this.UnitySim.SimManager.GetPlayerChallengerByFaction(opponentFaction, false).IsAlive())
    {
      OnScreenDebugLog.Log(string.Concat((object) AuthenticatePhotonClientResponse.StopAllConnections("", 7580), (object) (waitTime += Time.unscaledDeltaTime)), OnScreenDebugLog.Channel.Default);
      yield return (object) null;
    }
    while (!this.UnitySim.SimManager.ActiveState.matchReferee.IsWaitingForActions)
    {
      OnScreenDebugLog.Log(string.Concat((object) AuthenticatePhotonClientResponse.StopAllConnections("", 8976), (object) (waitTime += Time.unscaledDeltaTime)), OnScreenDebugLog.Channel.Default);
      yield return (object) null;
    }
    VisualManager visualManager = GameplayServiceLocatorHelper.Get<VisualManager>();
    // Any agent still in the Animating state keeps the HUD hidden.
    while (visualManager.IsAnybodyInVisualState(VisualPlayerAgent.VisualState.Animating))
    {
      OnScreenDebugLog.Log(string.Concat((object) AuthenticatePhotonClientResponse.StopAllConnections("", 6947), (object) (waitTime += Time.unscaledDeltaTime)), OnScreenDebugLog.Channel.Default);
      yield return (object) null;
    }
    // Queued cutscenes, such as those added by SetGameStatusLabel, also hold the HUD back.
    while (this.IsLetterBoxActive() || this.csManager.IsProcessing)
    {
      OnScreenDebugLog.Log(string.Concat((object) AuthenticatePhotonClientResponse.StopAllConnections("", 6147), (object) (waitTime += Time.unscaledDeltaTime)), OnScreenDebugLog.Channel.Default);
      yield return (object) null;
    }
    // The override is checked only after all the waits. A SetEnabledOverride(AllHUD, false) made
    // during the wait still keeps the HUD hidden.
    if (this.IsEnabledOverride_ShowHudUI)
    {
      bool hasXLCamera = visualManager.HasAgentWithXLCamera();
      this.ToggleScreenGamePlay(true);
      this.InputManager.TargetPicker.SetCurrentPlayerChallenger(currentChallengerId, this.UnitySim);
      this.InputManager.TargetPicker.Enable();
      this.InputManager.TargetPicker.ShowTargetPickers(true);
      this.InputManager.TargetPicker.ToggleSelectors(true, hasXLCamera);
      // The time shift bar is disabled unless the shifter is enabled and the selected ally's
      // primary definition is of type Eddie. The next line makes the shifter match the bar.
      this.timeShiftUI.Disabled = !TimeShifter.isEnabled || this.UnitySim.GetSelectedVisualAllyAgent().GetSimObject().primaryCharacterDefinition.agentType != SimAgentTypes.Eddie;
      this.EnableTimeShifter(!this.timeShiftUI.Disabled);
      // The swapper is enabled only when the selected ally both has the turn and is of type Eddie.
      if (this.UnitySim.GetSelectedVisualAllyAgent().GetSimObject().HasTurn() && this.UnitySim.GetSelectedVisualAllyAgent().GetSimObject().primaryCharacterDefinition.agentType == SimAgentTypes.Eddie)
        this.playerSwapper.Enable();
      this.battleHud.UpdateActionButtons(this.UnitySim.GetSelectedVisualAllyAgent(), forceUpdate);
      // Captured here because the bar is active at this point. SpecialBarVFX multiplies this width
      // by the bar value.
      this.maxSpecialVFXPos = (float) this.playerSpecialProgress.foregroundWidget.width;
      this.ShowEnergyMeters(FactionType.Team1, true);
      this.ShowEnergyMeters(FactionType.Team2, true);
      this.ShowSpecialMeters(FactionType.Team1, true);
      this.ShowSpecialMeters(FactionType.Team2, true);
      // The glow follows the player's special target: on only at exactly 1.0, for example 100
      // points out of a maximum of 100, and off for anything below.
      if ((double) this.finalPlayerSpecialProgress == 1.0 && !this.battleHud.SpecialActionBtn_activeGlow.activeSelf)
        this.battleHud.SpecialActionBtn_activeGlow.SetActive(true);
      else if ((double) this.finalPlayerSpecialProgress < 1.0 && this.battleHud.SpecialActionBtn_activeGlow.activeSelf)
        this.battleHud.SpecialActionBtn_activeGlow.SetActive(false);
      // Restores full meter alpha after any dimming done by DisableHudUI.
      this.FadeDownMeters(false);
      this.ShowMenuBtn(true, false);
      // Action buttons are skipped while a special is activating, while
      // SetActionButtonState(false) is in force, or when CanShowActionButtons refuses (game over,
      // autoplay or replay).
      if (!isSpecialActivate && this.allowTogglingButtons && this.CanShowActionButtons())
        this.battleHud.ShowActionButtons();
      this.isHudUIActive = true;
    }
    // Cleared whether or not the HUD was shown, so the next EnableHudUI call can start a new run.
    this.enableHudCoroutine = (Coroutine) null;
  }

  public bool IsLetterBoxActive()
  {
    return this.letterBoxEffect.IsLetterboxing;
  }

  public void EnableLetterBox(LetterBoxEffect.Trigger trigger = LetterBoxEffect.Trigger.GAMEPLAYSCREEN)
  {
    this.letterBoxEffect.Enable(trigger);
  }

  public void DisableLetterBox(LetterBoxEffect.Trigger trigger = LetterBoxEffect.Trigger.GAMEPLAYSCREEN)
  {
    this.letterBoxEffect.Disable(trigger);
  }

  /// <summary>
  /// Returns the static enabled state from before the change, so a caller can restore it later.
  /// </summary>
  public bool EnableTimeShifter(bool enable)
  {
    bool isEnabled = TimeShifter.isEnabled;
    if (enable)
      this.TimeShifter.Enable();
    else
      this.TimeShifter.Disable();
    return isEnabled;
  }

  /// <summary>
  /// Ignored when the behaviour is inactive or the HUD override is off. A pending run blocks new
  /// calls unless forceUpdate is set, in which case the old run is stopped and replaced.
  /// </summary>
  public void EnableHudUI(int currentChallengerId, bool isSpecialActivate = false, bool forceUpdate = false)
  {
    if (!((UnityEngine.Behaviour) this).isActiveAndEnabled || !this.IsEnabledOverride_ShowHudUI || this.enableHudCoroutine != null && !forceUpdate)
      return;
    // The old coroutine is stopped before the new one starts, so only one run ever writes the HUD
    // state.
    if (this.enableHudCoroutine != null)
      ((MonoBehaviour) this).StopCoroutine(this.enableHudCoroutine);
    this.enableHudCoroutine = ((MonoBehaviour) this).StartCoroutine(this.UpdateEnableHudUI(currentChallengerId, isSpecialActivate, forceUpdate));
  }

  /// <summary>
  /// Stops any pending enable, then disables target picking, the swapper and action buttons.
  /// </summary>
  public void DisableHudUI(bool forceMetersOff = false, bool fadeMeters = true, bool ignoreAutoPlay = false)
  {
    if (this.enableHudCoroutine != null)
    {
      ((MonoBehaviour) this).StopCoroutine(this.enableHudCoroutine);
      this.enableHudCoroutine = (Coroutine) null;
    }
    this.InputManager.TargetPicker.Disable();
    this.InputManager.TargetPicker.ToggleSelectors(false, false);
    this.playerSwapper.Disable();
    this.timeShiftUI.Disabled = false;
    this.battleHud.SetActionButtonState(false);
    // The meters are touched only when no cutscene is processing, or when autoplay is on and
    // ignoreAutoPlay is set.
    if (this.unitySim.IsAutoplay && ignoreAutoPlay || !this.csManager.IsProcessing)
    {
      // By default the meters stay visible and are dimmed through FadeDownMeters(true), to 0.35
      // alpha outside replay. The show calls here still respect each meter's override.
      if (!forceMetersOff && fadeMeters)
      {
        this.ShowEnergyMeters(FactionType.Team1, true);
        this.ShowEnergyMeters(FactionType.Team2, true);
        this.ShowSpecialMeters(FactionType.Team1, true);
        this.ShowSpecialMeters(FactionType.Team2, true);
        this.ShowMenuBtn(true, false);
        this.FadeDownMeters(true);
      }
      else
      {
        // With forceMetersOff, or with fadeMeters false, all four meters are hidden and the alpha
        // target goes back to 1 for the next time they are shown.
        this.ShowEnergyMeters(FactionType.Team1, false);
        this.ShowEnergyMeters(FactionType.Team2, false);
        this.ShowSpecialMeters(FactionType.Team1, false);
        this.ShowSpecialMeters(FactionType.Team2, false);
        this.FadeDownMeters(false);
      }
    }
    this.EnableTimeShifter(false);
    // The menu button is hidden only when meters are forced off; the default path leaves it
    // showing.
    if (forceMetersOff)
      this.ShowMenuBtn(false, false);
    this.battleHud.HideActionButtons();
    // In autoplay, when the sim allows passives during autoplay and abilities, enemy passives stay
    // on screen after the action buttons are hidden.
    if (this.unitySim.IsAutoplay && this.unitySim.IsPassiveShownDuringAutoplayAndAbilities())
      this.battleHud.ShowEnemyPassives(true);
    this.isHudUIActive = false;
  }

  /// <summary>
  /// Stores the permission before any early return, so a pending UpdateEnableHudUI also respects
  /// it.
  /// </summary>
  public void SetActionButtonState(bool enable)
  {
    // When enabling is refused by CanShowActionButtons, the flag is still recorded and nothing is
    // shown.
    this.allowTogglingButtons = enable;
    if (enable && !this.CanShowActionButtons())
      return;
    if (enable)
    {
      this.battleHud.ShowActionButtons();
    }
    else
    {
      this.battleHud.HideActionButtons();
      if (!this.unitySim.IsAutoplay || !this.unitySim.IsPassiveShownDuringAutoplayAndAbilities())
        return;
      this.battleHud.ShowEnemyPassives(true);
    }
  }

  /// <summary>
  /// The first operand goes through the UnitySim property, which fills the field that the later
  /// operands read.
  /// </summary>
  public bool CanShowActionButtons()
  {
    return !this.UnitySim.SimManager.ActiveState.matchReferee.IsGameOver && !this.unitySim.IsAutoplay && !this.unitySim.IsReplayActive;
  }

  /// <summary>
  /// Returns before refreshing when an override blocks a show request. Otherwise it toggles the bar
  /// and its particle flag.
  /// </summary>
  public void ShowSpecialMeters(FactionType faction, bool bShow)
  {
    if (faction == FactionType.Team1)
    {
      if (!this.IsEnabledOverride_SpecialBarPlayer && bShow)
        return;
      this.playerSpecialProgress.gameObject.SetActive(bShow);
      this.playerSpecialParticlesEnabled = bShow;
    }
    else
    {
      if (!this.IsEnabledOverride_SpecialBarEnemy && bShow)
        return;
      this.enemySpecialProgress.gameObject.SetActive(bShow);
      this.enemySpecialParticlesEnabled = bShow;
    }
    // Refreshes the target from the sim's current points. This also restarts the active tween
    // coroutine inside UpdateSpecialBar.
    this.UpdateSpecialBar(faction, this.unitySim.GetPlayerChallengerByFaction(faction).specialPoints);
  }

  /// <summary>
  /// Dimming is skipped during replay, so replays keep the meters at full alpha.
  /// </summary>
  private void FadeDownMeters(bool enable)
  {
    if (enable && !this.unitySim.IsReplayActive)
      this.finalEnergyAndSpecialAlpha = this.energyAndSpecialAlpha;
    else
      this.finalEnergyAndSpecialAlpha = 1f;
  }

  /// <summary>
  /// The bar and its numeric label are always switched together.
  /// </summary>
  public void ShowEnergyMeters(FactionType faction, bool bShow)
  {
    if (faction == FactionType.Team1)
    {
      if (!this.IsEnabledOverride_EnergyBarPlayer && bShow)
        return;
      this.energyBarPlayer.gameObject.SetActive(bShow);
      this.playerEnergyLabel.gameObject.SetActive(bShow);
    }
    else
    {
      if (!this.IsEnabledOverride_EnergyBarEnemy && bShow)
        return;
      this.energyBarEnemy.gameObject.SetActive(bShow);
      this.enemyEnergyLabel.gameObject.SetActive(bShow);
    }
  }

  public void DespawnKickers()
  {
    this.kickers.DespawnAll();
  }

  public void ShowDamageKicker(VisualPlayerAgent agent, string dt, string dm, int amount, bool isCrit)
  {
    this.kickers.AddDamageLabel(agent, dt, dm, amount, isCrit);
  }

  /// <summary>
  /// The kicker is anchored to the energy bar of the target agent's faction: Team1 uses the player
  /// bar and any other faction uses the enemy bar.
  /// </summary>
  public void ShowEnergyKicker(VisualPlayerAgent sourceAgent, VisualPlayerAgent agent, int amount)
  {
    GameObject energyMeter = agent.simObject.faction == FactionType.Team1 ? this.energyBarPlayer : this.energyBarEnemy;
    this.kickers.AddInfoLabel(agent, TextKickers.KickerType.EnergyPoints, amount, string.Empty, new Color(), energyMeter);
  }

  public void ShowSpecialKicker(VisualPlayerAgent sourceAgent, VisualPlayerAgent agent, int amount)
  {
    // Special kickers are anchored to the faction's special VFX locator rather than to the bar
    // itself.
    GameObject vfxTableObj = agent.simObject.faction == FactionType.Team1 ? this.playerSpclBarVFXObj : this.enemySpclBarVFXObj;
    this.kickers.AddInfoLabel(agent, TextKickers.KickerType.SpecialPoints, amount, string.Empty, new Color(), vfxTableObj);
  }

  /// <summary>
  /// The string goes through TextKickers.GetLocalizedKickerString first. ShowInfoKicker below
  /// passes its string unchanged. Both use amount 0, a default color and no anchor.
  /// </summary>
  public void ShowLocalizedInfoKicker(VisualPlayerAgent agent, TextKickers.KickerType kickerType, string kickerString)
  {
    this.kickers.AddInfoLabel(agent, kickerType, 0, TextKickers.GetLocalizedKickerString(kickerString), new Color(), (GameObject) null);
  }

  public void ShowInfoKicker(VisualPlayerAgent agent, TextKickers.KickerType kickerType, string kickerString)
  {
    this.kickers.AddInfoLabel(agent, kickerType, 0, kickerString, new Color(), (GameObject) null);
  }

  public void ShowLootKicker(Transform loot, VisualManager.LootCategory lootCategory, int amount)
  {
    this.kickers.AddLootLabel(loot, lootCategory, amount);
  }

  public void ShowInteractionResultKicker(VisualPlayerAgent agent, InteractionResultType result, bool playaudio = true)
  {
    this.kickers.SpawnInteractionResultLabel(agent, result, playaudio);
  }

  /// <summary>
  /// Must be run as a coroutine. With waitForSec 0 the kicker is still added only after the
  /// WaitForSeconds yield resumes.
  /// </summary>
  public IEnumerator ShowCustomKicker(VisualPlayerAgent agent, string kickerString, Color infoColor, float waitForSec = 0.0f)
  {
    yield return (object) new WaitForSeconds(waitForSec);
    this.kickers.AddInfoLabel(agent, TextKickers.KickerType.Custom, 0, kickerString, infoColor, (GameObject) null);
  }

  /// <summary>
  /// The panel is created for the Present period, then the agent's selectability is refreshed.
  /// </summary>
  public void AddInfoBar(VisualPlayerAgent agent)
  {
    this.infobars.CreateAgentInfoPanel(agent, SimTimePeriods.Present);
    this.UpdateTargetSelectable(agent);
  }

  public void RemoveInfoBar(VisualPlayerAgent agent)
  {
    this.infobars.RemoveInfoBar(agent);
  }

  public void ClearInfoBar(VisualPlayerAgent agent)
  {
    this.infobars.ClearInfoBar(agent);
  }

  /// <summary>
  /// During autoplay, when the sim allows passives during autoplay and abilities, showing a bar
  /// also shows enemy passives.
  /// </summary>
  public void ShowInfoBar(VisualPlayerAgent agent)
  {
    this.infobars.ShowInfoBar(agent);
    this.UpdateTargetSelectable(agent);
    // Returns unless autoplay is on and the sim shows passives during autoplay.
    if (!this.unitySim.IsAutoplay || !this.unitySim.IsPassiveShownDuringAutoplayAndAbilities())
      return;
    this.battleHud.ShowEnemyPassives(true);
  }

  /// <summary>
  /// Besides hiding the bar, removes the agent's selector and makes it unselectable.
  /// </summary>
  public void HideInfoBar(VisualPlayerAgent agent)
  {
    this.infobars.HideInfoBar(agent);
    // The target picker calls are skipped when the input manager or its TargetPicker cannot be
    // found.
    if ((UnityEngine.Object) this.InputManager != (UnityEngine.Object) null && (UnityEngine.Object) this.InputManager.TargetPicker != (UnityEngine.Object) null)
    {
      this.InputManager.TargetPicker.HideSelector(agent);
      this.InputManager.TargetPicker.MakeTargetSelectable(agent, false);
    }
    if (!this.unitySim.IsAutoplay || !this.unitySim.IsPassiveShownDuringAutoplayAndAbilities())
      return;
    this.battleHud.ShowEnemyPassives(false);
  }

  public void ActiveArmorBar(VisualPlayerAgent agent, string armorType, int initialArmorAmount)
  {
    this.infobars.EnableArmor(agent, armorType, initialArmorAmount);
  }

  public void UpdateArmorBar(VisualPlayerAgent agent, string armorType, float currentArmorPercent)
  {
    this.infobars.UpdateArmor(agent, armorType, currentArmorPercent);
  }

  public void SetUpdatableHealthStatus(bool updatable)
  {
    this.infobars.SetUpdatableHealthStatus(updatable);
  }

  public void ForceAdjustPanels()
  {
  }

  public void UpdateInfoBars(SimTimePeriods timePeriod)
  {
    this.infobars.UpdatePanels(timePeriod);
  }

  public void UpdateHealthBar(VisualPlayerAgent agent, int displayHealthAmount)
  {
    this.infobars.UpdateHealthBar(agent, displayHealthAmount);
    this.ShowPlayerSwapperAlertIfNecessary(agent);
  }

  /// <summary>
  /// Shows the swap alert when the player's active Eddie agent is alive but below the HP threshold
  /// and another Eddie agent has more HP.
  /// </summary>
  private void ShowPlayerSwapperAlertIfNecessary(VisualPlayerAgent agent)
  {
    // No alert is shown in autoplay, or when the swapper says it cannot show one.
    if (this.unitySim.IsAutoplay || !this.playerSwapper.CanShowAlert())
      return;
    SimPlayerAgent simObject = agent.GetSimObject();
    // Example: if the threshold were 0.3, an Eddie at 25% HP passes this check, while one at 30%
    // or higher returns here.
    if (simObject.agentType != SimAgentTypes.Eddie || (!simObject.isAlive || simObject.CurrentHealthPoints <= 0) || (double) simObject.CurrentHealthPointPercent >= (double) AIGlobalVars.eddieSwapHPThresholdPercent)
      return;
    // Only the Team1 challenger's current Eddie agent is checked, so a damaged agent that is not
    // active never triggers the alert.
    SimPlayerChallenger challengerByFaction = this.UnitySim.SimManager.GetPlayerChallengerByFaction(FactionType.Team1, false);
    if (challengerByFaction.GetEddieAgent().GetObjectId() != simObject.GetObjectId())
      return;
    // The loop also visits the damaged agent itself, but its HP can never exceed its own value, so
    // only another Eddie can trigger the alert.
    foreach (SimPlayerAgent eddieAgent in challengerByFaction.eddieAgents)
    {
      if (eddieAgent.CurrentHealthPoints > simObject.CurrentHealthPoints)
      {
        this.playerSwapper.ShowAlert();
        break;
      }
    }
  }

  /// <summary>
  /// Writes "current of max" text into the player or enemy label, depending on whether the faction
  /// is the player's.
  /// </summary>
  public void UpdateEnergyBar(FactionType faction, int energyAmount)
  {
    SimPlayerChallenger challengerByFaction = this.UnitySim.SimManager.GetPlayerChallengerByFaction(faction, false);
    // The localized format receives the current amount as argument 0 and the challenger's maximum
    // as argument 1. For example, 3 and 10 fill the two placeholders.
    string str =GARLETORLocalizationManager.Get("PlayerEnergyFormat");
    if (faction == this.UnitySim.SimManager.GetPlayerFaction())
      this.playerEnergyLabel.text = string.Format(str, (object) energyAmount, (object) challengerByFaction.maxEnergyPoints);
    else
      this.enemyEnergyLabel.text = string.Format(str, (object) energyAmount, (object) challengerByFaction.maxEnergyPoints);
  }

  /// <summary>
  /// Converts points into a 0..1 target for Update to animate toward, and starts the active tween
  /// coroutine.
  /// </summary>
  public void UpdateSpecialBar(FactionType faction, int specialAmount)
  {
    if (faction == this.UnitySim.SimManager.GetPlayerFaction())
    {
      float finalPlayerSpecialProgress = this.finalPlayerSpecialProgress;
      // Example: with SpecialMaxValue 100, 50 points give 0.5.
      this.finalPlayerSpecialProgress = (float) specialAmount / (float) GlobalVars.SpecialMaxValue;
      // Values under 0.01 snap to 0. With a maximum of 200, a single point gives 0.005, which
      // becomes 0.
      if ((double) this.finalPlayerSpecialProgress < 0.00999999977648258)
        this.finalPlayerSpecialProgress = 0.0f;
      // The charge sound plays only when the player's target rises, not when it falls or stays the
      // same.
      if ((UnityEngine.Object) this.furyGenerateAudio != (UnityEngine.Object) null && (double) this.finalPlayerSpecialProgress > (double) finalPlayerSpecialProgress)
        this.furyGenerateAudio.TriggerAudio();
    }
    else
    {
      this.finalEnemySpecialProgress = (float) specialAmount / (float) GlobalVars.SpecialMaxValue;
      if ((double) this.finalEnemySpecialProgress < 0.00999999977648258)
        this.finalEnemySpecialProgress = 0.0f;
    }
    // Only an exact match with the maximum enables the pulse; any other amount starts the
    // coroutine with enabled false.
    if (specialAmount == GlobalVars.SpecialMaxValue)
      ((MonoBehaviour) this).StartCoroutine(this.EnableSpecialActiveTween(faction, true));
    else
      ((MonoBehaviour) this).StartCoroutine(this.EnableSpecialActiveTween(faction, false));
  }

  /// <summary>
  /// After the icons are updated, clears animator states whose debuffs are gone. Then it syncs
  /// passive turn counts.
  /// </summary>
  public void UpdateAgentStatusIndicators(VisualPlayerAgent sourceAgent, VisualPlayerAgent targetAgent, EventBehaviourScriptableObject effect, int effectInstanceId, int roundsRemaining)
  {
    this.infobars.UpdateStatusIcons(targetAgent, effect, effectInstanceId, roundsRemaining);
    if ((UnityEngine.Object) targetAgent.characterAnimator != (UnityEngine.Object) null)
    {
      // Each animator state is cleared when the sim object no longer has the debuff named by the
      // fetched string.
      if (!targetAgent.simObject.HasConditionDebuff(AuthenticatePhotonClientResponse.StopAllConnections("", 8029), false))
        targetAgent.characterAnimator.SetFrozen(false);
      if (!targetAgent.simObject.HasConditionDebuff(AuthenticatePhotonClientResponse.StopAllConnections("", 6861), false))
        targetAgent.characterAnimator.SetStun(false);
    }
    this.battleHud.UpdatePassiveTurnsRemaining(targetAgent, effect, effectInstanceId, roundsRemaining);
  }

  /// <summary>
  /// Ignored during replay. It needs a visible, player-controlled agent with a sim object, plus a
  /// reachable TargetPicker.
  /// </summary>
  public void UpdateTargetSelectable(VisualPlayerAgent vpa)
  {
    if (this.unitySim.IsReplayActive)
      return;
    // The agent is selectable only when it has the turn, is not animating and is alive; otherwise
    // it is marked unselectable.
    if ((UnityEngine.Object) vpa != (UnityEngine.Object) null && vpa.GetSimObject() != null && vpa.GetSimObject().IsAnyPlayerControl() && ((UnityEngine.Object) this.InputManager != (UnityEngine.Object) null && (UnityEngine.Object) this.InputManager.TargetPicker != (UnityEngine.Object) null) && vpa.isVisible)
      this.InputManager.TargetPicker.MakeTargetSelectable(vpa, vpa.GetSimObject().HasTurn() && !vpa.IsAnimating() && vpa.GetSimObject().isAlive);
  }

  public void ClearTargetSelectable()
  {
    if (!((UnityEngine.Object) this.InputManager != (UnityEngine.Object) null) || !((UnityEngine.Object) this.InputManager.TargetPicker != (UnityEngine.Object) null))
      return;
    this.InputManager.TargetPicker.ClearTargetSelectableList();
  }

  public void ShowTargetPickers(bool show)
  {
    if (!this.IsEnabledOverride_ShowHudUI && show)
      return;
    if ((UnityEngine.Object) this.InputManager != (UnityEngine.Object) null && (UnityEngine.Object) this.InputManager.TargetPicker != (UnityEngine.Object) null)
      this.InputManager.TargetPicker.ShowTargetPickers(show);
  }

  /// <summary>
  /// Must run before Show, Begin or Finish, because it binds the interaction and resets the view.
  /// </summary>
  public void PrepareInteractionDebug(AbstractInteraction interaction)
  {
    this.interactionVisualisation.Setup(interaction);
    this.interactionVisualisation.Reset();
  }

  public void ShowInteractionDebug()
  {
    this.interactionVisualisation.Show();
  }

  public void BeginInteractionDebug()
  {
    this.interactionVisualisation.Begin();
  }

  public void FinishInteractionDebug()
  {
    this.interactionVisualisation.Finish();
  }

  public void ShowInteractionHint()
  {
    this.interactionHintInstance.gameObject.SetActive(true);
  }

  /// <summary>
  /// Expires the hint through the hint instance instead of deactivating it, which
  /// ShowInteractionHint does the other way round.
  /// </summary>
  public void HideInteractionHint()
  {
    this.interactionHintInstance.ExpireHint();
  }

  /// <summary>
  /// The title cutscene is queued under the cutscene manager, which keeps csManager.IsProcessing
  /// true and so delays UpdateEnableHudUI.
  /// </summary>
  public CutScene SetGameStatusLabel(string title, string subtitle = "")
  {
    CutScene cutscene = CutSceneFactory.TitleSubtitleCutscene(title, subtitle, this.csManager.transform);
    this.csManager.EnqueueCutSceneElement(cutscene);
    return cutscene;
  }

  public void ShowReplayMenu(bool isActive)
  {
    this.replayWidget.Show(isActive);
  }

  public void InitializePlayersInfo()
  {
    this.playerSwapper.ConfigureSwapper(this.UnitySim.GetSelectedVisualAllyAgent(), true);
  }

  /// <summary>
  /// Swaps the incoming agent in; if it is under player control, it becomes the selected ally and
  /// its buttons and swapper are refreshed.
  /// </summary>
  public void SetAgentVisibility(VisualPlayerAgent currentAgent, VisualPlayerAgent outAgent)
  {
    if ((UnityEngine.Object) currentAgent != (UnityEngine.Object) null)
    {
      currentAgent.SwapIn();
      // Agents not under player control still get their info bar shown, but do not change
      // selection.
      if (this.unitySim.IsAgentUnderPlayerControl(currentAgent.GetSimObject()))
      {
        this.InputManager.TargetPicker.SelectedAllyAgent = currentAgent;
        this.UpdateActionButtons(currentAgent);
        this.playerSwapper.ConfigureSwapper(currentAgent, true);
      }
      this.ShowInfoBar(currentAgent);
    }
    if (!((UnityEngine.Object) outAgent != (UnityEngine.Object) null))
      return;
    ((UnityEngine.Component) outAgent).gameObject.SetActive(false);
    this.HideInfoBar(outAgent);
  }

  public void TriggerLongPressVisualAgent(VisualPlayerAgent vpa)
  {
    this.ShowToolTip(vpa);
  }

  /// <summary>
  /// Blocks settings clicks before the tooltip check, so the block is set even when tooltips are
  /// disabled.
  /// </summary>
  private void ShowToolTip(VisualPlayerAgent vpa)
  {
    this._settingsWidget.clickBlockedOverride = true;
    if (!this.IsEnabledCharacterTooltip)
      return;
    // The tooltip is spawned from a pool named by a fetched key, under this screen's transform.
    // The same pool is passed to Configure.
    Transform transform = ((UnityEngine.Component) PoolManager.Pools[AuthenticatePhotonClientResponse.StopAllConnections("", 5745)]).GetComponent<SpawnPool>().Spawn(AuthenticatePhotonClientResponse.StopAllConnections("", 5619), ((UnityEngine.Component) this).transform);
    this.characterTooltip = ((UnityEngine.Component) transform).GetComponent<CharacterStatusTooltip>();
    this.characterTooltip.Configure(vpa, PoolManager.Pools[AuthenticatePhotonClientResponse.StopAllConnections("", 5745)], this.CharacterTooltipShowModifiers);
  }

  /// <summary>
  /// Tweens the widget container's alpha over 0.3 s. isVisible changes only when the tween
  /// completes.
  /// </summary>
  public void ToggleScreenGamePlay(bool show)
  {
    if (show)
    {
      TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.OnComplete<Tweener>(DOTween.To((DOSetter<float>) (x => this.widgets.alpha = x), this.widgets.alpha, 1f, 0.3f), (TweenCallback) (() => this.isVisible = true)), (object) AuthenticatePhotonClientResponse.StopAllConnections("", 8501));
    }
    else
    {
      // Hiding is skipped during replay, so the replay keeps its widgets.
      if (this.unitySim.IsReplayActive)
        return;
      TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.OnComplete<Tweener>(DOTween.To((DOSetter<float>) (x => this.widgets.alpha = x), this.widgets.alpha, 0.0f, 0.3f), (TweenCallback) (() => this.isVisible = false)), (object) AuthenticatePhotonClientResponse.StopAllConnections("", 8407));
    }
  }

  public void OnGameComplete()
  {
    ((MonoBehaviour) this).StartCoroutine(this.OnGameCompleteAsync());
  }

  /// <summary>
  /// Hides any existing waiting screen first, so only one instance is pushed.
  /// </summary>
  private void ShowWaitingScreen()
  {
    this.HideWaitingScreen();
    BentoSocialUI.PushScreen<BentoLoadingScreen>();
  }

  /// <summary>
  /// Cancels a pending Invoke of the method named by the fetched string before popping the screen.
  /// </summary>
  private void HideWaitingScreen()
  {
    ((MonoBehaviour) this).CancelInvoke(AuthenticatePhotonClientResponse.StopAllConnections("", 9713));
    ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
  }

  /// <summary>
  /// Waits for the server result, applies the match XP to the local player record, raises
  /// OnGameplayComplete, then routes to the next screen by match type.
  /// </summary>
  private IEnumerator OnGameCompleteAsync()
  {
    if (!Singleton<APVPMatchManager>.Exists || !Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
    {
      // Outside async PvP, waits until the match client's ServerResponse is non-zero.
      while (BlackcombOnlineManager.Instance.Client.MatchClient.ServerResponse == 0)
        yield return (object) null;
    }
    // In async PvP, waits on the PvP client's state instead, except in defense tests, which do not
    // wait.
    if (Singleton<APVPMatchManager>.Exists && Singleton<APVPMatchManager>.Instance.IsAPVPEnabled && Singleton<APVPMatchManager>.Instance.MatchState != APVPMatchManager.APVPMatchState.DefenseTest)
    {
      while (BlackcombOnlineManager.Instance.Client.APVPClient.ServerResponseState == 0)
        yield return (object) null;
    }
    this.HideWaitingScreen();
    BlackcombClient client = BlackcombOnlineManager.Instance.Client;
    BlackcombPlayerDTO player = client.PlayerClient.Player;
    Dictionary<string, string> metaMap = MetaHelper.GetMetaMap(client.PlayerClient.Player.meta);
    // The rank curve is the first PlayerRankData entry for the data version looked up by key.
    int dataVersion = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData(AuthenticatePhotonClientResponse.StopAllConnections("", 9983));
    SimGrowthCurveDefinition rankCurve = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData, dataVersion)[0] as SimGrowthCurveDefinition;
    long newLevel;
    int newExperience;
    // Computes the new level and experience from the curve and the XP quantity in the loot table
    // output, then writes both back to the local player object.
    PlayerRankDataIndexes.CalculateLevelChange(rankCurve.Data, player.level, rankCurve.Data.Length, player.experience, (int) client.MatchClient.LootTableOutput.PlayerXP.Quantity, out newLevel, out newExperience);
    player.level = newLevel;
    player.experience = newExperience;
    int levelStartExperience;
    int rankLevel;
    int nextLevelExperience;
    PlayerRankDataIndexes.GetProgressToNextLevel(rankCurve.Data, (int) client.PlayerClient.Player.level, out levelStartExperience, out rankLevel, out nextLevelExperience);
    // Fraction through the current level. Example: level start 1000, next level 1500 and
    // experience 1200 give 0.4.
    float progress = (float) (client.PlayerClient.Player.experience - levelStartExperience) / (float) (nextLevelExperience - levelStartExperience);
    // The progress is stored as a string in the meta map under a fetched key, then the map is
    // serialized back into the player's meta without type hints.
    metaMap[AuthenticatePhotonClientResponse.StopAllConnections("", 8632)] = progress.ToString();
    client.PlayerClient.Player.meta = JSON.Dump((object) metaMap, EncodeOptions.NoTypeHints);
    // The event is sent after the player record is updated, so listeners see the new level and
    // experience.
    Singleton<EventBus>.Instance.Send<OnGameplayComplete>(new OnGameplayComplete());
    if (GameplayServiceLocatorHelper.IsRegistered<TimeManager>())
      GameplayServiceLocatorHelper.Get<TimeManager>().ResumeStandardTimeScale();
    // Non-PvP matches go to GameStarsScreen. PvP defense tests and replays end through the
    // manager, other states depend on MatchEndData, and nothing is pushed when MatchEndData is
    // null.
    if (Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
    {
      switch (Singleton<APVPMatchManager>.Instance.MatchState)
      {
        case APVPMatchManager.APVPMatchState.DefenseTest:
          Singleton<APVPMatchManager>.Instance.EndDefenseTest();
          break;
        case APVPMatchManager.APVPMatchState.Replay:
          Singleton<APVPMatchManager>.Instance.EndReplay();
          break;
        default:
          if (Singleton<APVPMatchManager>.Instance.MatchEndData != null)
          {
            if (Singleton<APVPMatchManager>.Instance.MatchEndData.result == AuthenticatePhotonClientResponse.StopAllConnections("", 8812))
            {
              // When the current period is later than the period at match start, a popup is shown
              // first and its callback pushes the stats screen; otherwise the stats screen is
              // pushed at once.
              if (Singleton<APVPMatchManager>.Instance.periodatStartMach < AsyncPVPUtil.CalculatePeriodFromTime(DateTime.UtcNow))
                ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(AuthenticatePhotonClientResponse.StopAllConnections("", 6918), AuthenticatePhotonClientResponse.StopAllConnections("", 5247), (Action) (() => ScreenManager.Instance.PushScreen<APVPMatchStatsScreen>()), false, false);
              else
                ScreenManager.Instance.PushScreen<APVPMatchStatsScreen>();
            }
            else
            {
              // Any result other than the fetched one ends a revenge or a matchup; other states
              // push GameActionsScreen.
              switch (Singleton<APVPMatchManager>.Instance.MatchState)
              {
                case APVPMatchManager.APVPMatchState.Revenge:
                  Singleton<APVPMatchManager>.Instance.EndRevenge();
                  break;
                case APVPMatchManager.APVPMatchState.NormalMatch:
                  Singleton<APVPMatchManager>.Instance.EndMatchup();
                  break;
                default:
                  ScreenManager.Instance.PushScreen<GameActionsScreen>();
                  break;
              }
            }
          }
          break;
      }
    }
    else
      ScreenManager.Instance.PushScreen<GameStarsScreen>();
  }

  /// <summary>
  /// Each flash object is null-checked, so a missing one makes the call do nothing.
  /// </summary>
  public void FlashScreen(bool Perfect = false)
  {
    if (Perfect)
    {
      if (!((UnityEngine.Object) this.screenFlashPerfect != (UnityEngine.Object) null))
        return;
      // Turning the object off and on makes Unity run its enable logic again, even if it was
      // already active.
      this.screenFlashPerfect.SetActive(false);
      this.screenFlashPerfect.SetActive(true);
    }
    else
    {
      if (!((UnityEngine.Object) this.screenFlash != (UnityEngine.Object) null))
        return;
      this.screenFlash.SetActive(false);
      this.screenFlash.SetActive(true);
    }
  }

  /// <summary>
  /// Eases all meter visuals each frame toward the stored targets and drains objective
  /// notifications when allowed.
  /// </summary>
  public void Update()
  {
    // Moves 20% of the remaining gap per frame. Going from 1 toward 0.35 gives 0.87, then 0.766,
    // until the values are approximately equal.
    if (!Mathf.Approximately(this.energyAndSpecialBarsWidget.alpha, this.finalEnergyAndSpecialAlpha))
    {
      float alpha = Mathf.Lerp(this.energyAndSpecialBarsWidget.alpha, this.finalEnergyAndSpecialAlpha, 0.2f);
      this.energyAndSpecialBarsWidget.alpha = alpha;
      if ((UnityEngine.Object) this.settingsUIWidget != (UnityEngine.Object) null)
        this.settingsUIWidget.alpha = alpha;
    }
    // The special bars move 10% of the gap per frame, so going from 0 toward 0.5 gives 0.05, then
    // 0.095. The rate depends on frame count, not on time.
    this.playerSpecialProgress.value = Mathf.Lerp(this.playerSpecialProgress.value, this.finalPlayerSpecialProgress, 0.1f);
    this.enemySpecialProgress.value = Mathf.Lerp(this.enemySpecialProgress.value, this.finalEnemySpecialProgress, 0.1f);
    this.SpecialBarVFX(FactionType.Team1, this.playerSpecialParticlesEnabled);
    this.SpecialBarVFX(FactionType.Team2, this.enemySpecialParticlesEnabled);
    bool isAutoplay = false;
    if ((UnityEngine.Object) this.unitySim != (UnityEngine.Object) null)
      isAutoplay = this.unitySim.IsAutoplay;
    // Notifications are processed only while the HUD is active or autoplay is on, no cutscene is
    // processing and the queue is non-empty.
    if (!this.isHudUIActive && !isAutoplay || (this.csManager.IsProcessing || !this.objectiveNotificationManager.HasNotifications))
      return;
    this.objectiveNotificationManager.ProcessNotificationQueue();
  }

  /// <summary>
  /// While enabled, the locator follows the bar's current value: positive x for the player and
  /// negative x for the enemy.
  /// </summary>
  private void SpecialBarVFX(FactionType teamFaction, bool enabled)
  {
    if (enabled)
    {
      if (teamFaction == FactionType.Team1)
        this.playerSpclBarVFXObj.transform.localPosition = new Vector3(this.maxSpecialVFXPos * this.playerSpecialProgress.value, 0.0f);
      else
        this.enemySpclBarVFXObj.transform.localPosition = new Vector3(-this.maxSpecialVFXPos * this.enemySpecialProgress.value, 0.0f);
    }
    GameObject gameObject = teamFaction == FactionType.Team1 ? this.playerSpclBarVFXObj : this.enemySpclBarVFXObj;
    // The active state is changed only when it differs, which avoids repeated enable calls every
    // frame.
    if (gameObject.activeSelf == enabled)
      return;
    gameObject.SetActive(enabled);
  }

  /// <summary>
  /// The target is read once at start, so a later UpdateSpecialBar call starts its own coroutine
  /// rather than changing this one.
  /// </summary>
  private IEnumerator EnableSpecialActiveTween(FactionType teamFaction, bool enabled)
  {
    UIProgressBar progressBar = teamFaction == FactionType.Team1 ? this.playerSpecialProgress : this.enemySpecialProgress;
    float targetProgress = teamFaction == FactionType.Team1 ? this.finalPlayerSpecialProgress : this.finalEnemySpecialProgress;
    Color emptyColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    GameObject activeVFX = teamFaction == FactionType.Team1 ? this.playerSpcBarActiveVFXObj : this.enemySpcBarActiveVFXObj;
    if ((UnityEngine.Object) activeVFX != (UnityEngine.Object) null)
      activeVFX.SetActive(enabled);
    if (enabled)
    {
      // The color is captured from the player bar even when the enemy bar fills first, and the
      // same stored color is used to restore either bar.
      if (this.specialOriginalColor == emptyColor)
        this.specialOriginalColor = this.playerSpecialProgress.foregroundWidget.color;
      // Waits until the animated value is within 0.1 of the target. For a target of 1.0, that
      // means until the value reaches 0.9, after which it snaps to 1.0.
      while ((double) progressBar.value < (double) targetProgress - 0.1)
        yield return (object) null;
      progressBar.value = targetProgress;
      // Restarts the foreground pulse tween from its first frame each time a bar fills.
      progressBar.foregroundWidget.GetComponent<UITweener>().ResetToBeginning();
      progressBar.foregroundWidget.GetComponent<UITweener>().enabled = true;
    }
    else
    {
      // Stops the pulse and restores the captured color, which undoes any tint the tween left
      // behind.
      progressBar.foregroundWidget.GetComponent<UITweener>().enabled = false;
      if (this.specialOriginalColor != emptyColor)
        progressBar.foregroundWidget.color = this.specialOriginalColor;
      yield return (object) null;
    }
    // Only the player faction drives the special action button glow.
    if (teamFaction == FactionType.Team1)
      this.BattleHud.SpecialActionBtn_activeGlow.SetActive(enabled);
  }

  /// <summary>
  /// Queues one notification per changed objective, in list order, with its index, type, value and
  /// completion state.
  /// </summary>
  public void HandleObjectiveChanges(List<SimObjectiveManager.TrackedObjective> changedObjectives)
  {
    for (int index = 0; index < changedObjectives.Count; ++index)
    {
      SimObjectiveManager.TrackedObjective changedObjective = changedObjectives[index];
      this.objectiveNotificationManager.QueueNotification(changedObjective.index, changedObjective.objectiveType, changedObjective.value, changedObjective.IsComplete);
    }
  }

  public void EnableObjectiveNotifications(bool isEnabled)
  {
    this.objectiveNotificationManager.IsEnabled = isEnabled;
  }

  public void SetCurrentChallengerId(int currentChallengerId)
  {
    this.InputManager.TargetPicker.SetCurrentPlayerChallenger(currentChallengerId, this.unitySim);
  }

  public static void get_Objective2Type()
  {
  }
}
