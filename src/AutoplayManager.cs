using TalviNia;
using System;
using UnityEngine;
using LornetroServiceLocator = BlackcombServiceLocator;

/// <summary>
/// This class will be in charge of keeping track of the autoplay state and provide a way to change it.
/// </summary>
public class AutoplayManager : MonoBehaviour {

    /// <summary>
    /// Triggers on Autoplay state changed.
    /// </summary>
    public event Action<bool, bool> OnStateChanged;

    public static bool autoPlayEnabled = false;

    public static void ResetStaticVariables() {
        autoPlayEnabled = false;
    }

    private GameplayInputManager inputManager;
    private BlackUnitySim unitySim;
    private GameplayScreen gameplayScreen;
    private VisualManager visualManager;

    private bool isWaitingForResponse = false;
    public bool waveInitializing = false;
    public bool WaveInitializingAutoplayState = false;

    public bool WaitingForResponse {
        get { return isWaitingForResponse; }
    }

    /// <summary>
    /// Returns true [only] if Autoplay is running.
    /// </summary>
    public bool IsInAutoplay {
        get { return unitySim.IsAutoplay; }
    }

    /// <summary>
    /// Returns true if it has all the information required to work.
    /// </summary>
    public bool IsInitialized {
        get {
            return
                inputManager != null &&
                unitySim != null &&
                gameplayScreen != null &&
                visualManager != null;
        }
    }

    /// <summary>
    /// The desired autoplay mode that the player will be in. Use this when the presente mode might change because it's waiting for confirmation.
    /// </summary>
    public bool NextAutoPlayState { get; private set; }

    /// <summary>
    /// Initializes the class only during battles; usually called by when the CameraController is ready.
    /// </summary>
    public void Initialize() {
        this.inputManager = LornetroServiceLocator.Get<GameplayInputManager>();
        this.unitySim = LornetroServiceLocator.Get<BlackUnitySim>();
        this.gameplayScreen = LornetroServiceLocator.Get<GameplayScreen>();
        this.visualManager = LornetroServiceLocator.Get<VisualManager>();
        this.NextAutoPlayState = IsAutoplayOnByDefault();
    }

    public static bool IsAutoplayOnByDefault() {
        return autoPlayEnabled;
    }

    /// <summary>
    /// Stores the autoplay setting to be cached locally.
    /// </summary>
    /// <param name="isEnabled"></param>
    public static void SaveAutoplaySettings(bool isEnabled) {
        autoPlayEnabled = isEnabled;
    }

    /// <summary>
    /// Stores the present autoplay setting.
    /// </summary>
    public static void SaveAutoplaySettings() {
        SaveAutoplaySettings(autoPlayEnabled);
    }

    private void Update() {
    }

    /// <summary>
    /// Changes the Autoplay state between true or false.
    /// </summary>
    public void ChangeState() {
        if (isWaitingForResponse) { return; }
        // We do the opposite of what the current state on the simulator is.
        this.NextAutoPlayState = !unitySim.IsAutoplay;
        isWaitingForResponse = true;

        // Call the backend to turn on or off Autoplay.
        this.inputManager.ChangeAutoplayState(this.NextAutoPlayState);
    }

    /// <summary>
    /// Turns on or off the Autoplay state.
    /// </summary>
    public void ChangeState(bool isEnabled) {
        if (isWaitingForResponse) { return; }
        if (this.unitySim.IsAutoplay != isEnabled) {
            ChangeState();
        }
    }

    /// <summary>
    /// This method is called each time that AuthInterface receives a server confirmation (GameSimUpdateEvent) that autoplay state has changed.
    /// This is the behind-the-scenes method that all logic goes through.
    /// </summary>
    /// <param name="isEnabled">New state for Autoplay: on or off.</param>
    /// <param name="isPlayerTurn">True if it's not currently under autoplay AND it's the player's turn.</param>
    public void AutoplayStateChanged(bool isEnabled, bool isPlayerTurn) {
        
        isWaitingForResponse = false;

        // Store for future use.
        this.NextAutoPlayState = isEnabled;

        if (Singleton<APVPMatchManager>.Instance.IsAPVPEnabled) {
            // Save the autoplay setting to false if the player is in APVP to avoid the player to stay in autoplay after the APVP match is completed.
            AutoplayManager.SaveAutoplaySettings(false);
        }
        else {
            AutoplayManager.SaveAutoplaySettings(isEnabled);
        }

        if (isEnabled) {
            this.gameplayScreen.DisableHudUI(false,false,false);
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        else {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            // If we're disabling Autoplay and it's the player's turn, we need to wait until
            // the previous animation has finished playing before returning control to the player.
            if (isPlayerTurn && !waveInitializing) {
                this.unitySim.StartCoroutine(this.visualManager.WaitForAnimatingAgents(() =>
                {
                    this.unitySim.SelectNextPlayerAgent(0);
                    this.unitySim.SelectNextOpponentTarget(0);
                    this.gameplayScreen.EnableHudUI(0, false, false);
                }));
            }
        }

        // Trigger the event.
        if (this.OnStateChanged != null)
            this.OnStateChanged(isEnabled, isPlayerTurn);
    }
}
