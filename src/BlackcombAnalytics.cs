/*
 * Forwards game, login, challenge and app-lifecycle signals to analytics. Start builds a shared
 * per-device data object from the device ID and loads its saved values, then attaches handlers to
 * event bus message types, the Unity log, the login flow, the online manager, the challenge
 * clients and the social login UI. It sends a boot event and only then sets IsInitialized.
 * OnDestroy detaches handlers behind existence checks and writes the saved data, and
 * OnApplicationPause writes the data and flushes events whenever the app goes to the background.
 * The static data object is shared with ResetStaticVariables and LifetimeSpend, so both depend on
 * whether Start has run.
 */
using UnityEngine;
using System.Collections.Generic;
using TalviNia.Analytics;
using online.common.services.itemtx;
using blackcomb.common.services.challenges;
using BlackcombAnalyticsData = LornetroAnalyticsData;

public partial class BlackcombAnalytics : MonoBehaviour
{
	/// <summary>
	/// A static object to help keep the analytics data object from staying too long.
	/// </summary>
	static BlackcombAnalyticsData analyticsData;
	
	public IAnalyticsProvider analyticsProvider;
	public NavigatorAnalytics navAnlyticsProvider;
	
	/// <summary>
	/// Filled in Start from LeanplumManager and passed to the analytics data constructor, so it
	/// stays null until Start runs.
	/// </summary>
	string leanplumDeviceID;
	
	/// <summary>
	/// In cases when the player revives the character, this local variable tracks the number of time one player has used it in one playthrough.
	/// </summary>
	int numRevives = 0;

	/// <summary>
	/// Returns true if analytics is initialized.
	/// </summary>
	public bool IsInitialized{ get; private set; }

	/// <summary>
	/// Like it's name suggests - resets all the static variable on the class, including the data structure used.<br/>
	/// This function is to be called from the Blackcomb class to avoid over-dependencies on this class from elsewhere.
	/// </summary>
	public static void ResetStaticVariables()
	{
		// Once this is null, OnDestroy and OnApplicationPause skip their save and pause tracking,
		// because both check for null; only another Start call creates a new data object.
		analyticsData = null;
		instance = null;
	}

	/// <summary>
	/// Reads straight from the static data object's saved data, so callers must wait until Start
	/// has created and loaded it, or the property dereferences null.
	/// </summary>
	public float LifetimeSpend
	{
		get { return analyticsData.savedData.lifetimeSpend; }
	}
	
	List<string> exceptions = new List<string>();
	
	void Start()
	{
		// The device ID is fetched first because the data object is keyed by it when it is
		// constructed on the next line.
		leanplumDeviceID = LeanplumManager.GetDeviceID();
		analyticsData = new BlackcombAnalyticsData(leanplumDeviceID);
		// Saved data is loaded before any listener is attached, so the first handled event already
		// sees persisted values such as lifetime spend.
		analyticsData.LoadSavedData();
		
		// Each subscription here is matched by name against the removal list in OnDestroy; when
		// you add an event type, add its RemoveListener there too, or the bus keeps calling this
		// component after it is destroyed.
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnPurchaseCompleted>(OnPurchaseCompleted);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnWorldSelected>(OnWorldSelected);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnWorldFinished>(OnWorldFinished);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnWorldUnlocked>(OnWorldUnlocked);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnLocationSelected>(OnLocationSelected);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnLocationFinished>(OnLocationFinished);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnLocationUnlocked>(OnLocationUnlocked);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnQuestSelected>(OnQuestSelected);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnStorySelected>(OnStorySelected);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnQuestStarted>(OnQuestStarted);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnMatchStart>(OnMatchStart);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnMatchEnd>(OnMatchEnd);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnMatchRevive>(OnMatchRevive);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnPVPMatchStart>(OnPVPMatchStart);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnPVPMatchEnd>(OnPVPMatchEnd);
        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnPVPGetPlayerData>(OnPVPGetPlayerData);
        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnPVPGetOpponents>(OnPVPGetOpponents);
        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnPVPPeriodRewardsDisplayed>(OnPVPPeriodRewardsDisplayed);

        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnStoryEnd>(OnStoryEnd);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnWaveEnd>(OnWaveEnd);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnGameplayComplete>(OnGameplayComplete);
        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnPlayerLevelUp>(OnPlayerLevelUp);

		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnInteractionInvoke>(OnInteractionInvoke);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnInteractionResult>(OnInteractionResult);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnTutorialEvent>(OnTutorialEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnGachaScreenOpened>(OnGachaScreenOpened);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnGachaTriggered>(OnGachaTriggered);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnItemPurchased>(OnItemPurchased);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnItemSold>(OnItemSold);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.LoadTimeEvent>(LoadTimeEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.TalismanEvent>(OnTalismanEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.CharacterEvent>(OnCharacterEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnEconomyEvent>(OnEconomyEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnCharacterSlotAdded>(OnCharacterSlotAdded);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnTalismanSlotAdded>(OnTalismanSlotAdded);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnRedeemCodeSuccess>(OnRedeemCodeSuccess);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnDailyReward>(OnDailyReward);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnSocialEvent>(OnSocialEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnScreenViewedEvent>(OnScreenViewedEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnNewsRequestedEvent>(OnNewsEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.OnSacrificeStart>(OnSacrificeStartEvent);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.SacrificeEvent>(OnSacrificeEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.VortexEvent>(OnVortexEvent);
		
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.CollectFragmentEvent>(OnCollectFragment);
		Singleton<EventBus>.Instance.AddListener<Lornetro.Events.ClaimItemFragmentEvent>(OnClaimItemFromFragment);
        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.ConvertFragmentEvent>(OnConvertFragment);

        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.BNWUnlockEvent>(OnBNWUnlocked);

        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.IntervalRewardClaimEvent>(OnIntervalRewardClaimed);
        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.IntervalRewardFirstInteractionEvent>(OnIntervalRewardFirstInteraction);

        Singleton<EventBus>.Instance.AddListener<Lornetro.Events.EventRewardClaimEvent>(OnEventRewardClaimed);

        // Routes every Unity log message to HandleLog for as long as this component is subscribed.
        Application.logMessageReceived += HandleLog;
        // Screen tracking and user attributes are set up only once the login flow reports that the
        // player has started (see OnPlayerStartSucceeded).
        Singleton<BlackcombLoginFlow>.Instance.onPlayerStartSucceed += OnPlayerStartSucceeded;
        BlackcombOnlineManager.Instance.onLoginSuccess += HandleOnLoginSucceeded;

        // The challenge clients are reached through the online manager's client, so that client
        // and its challenge clients must already exist when Start runs.
        var dailyChallengeClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient;
        dailyChallengeClient.OnDailyChallengeCompleted += OnDailyChallengeCompleted;
        dailyChallengeClient.OnDailyChallengeRewarded += OnDailyChallengeRewarded;

        var missionChallengeClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.MissionChallengeClient;
        missionChallengeClient.OnChallengeCompleted += OnMissionChallengeCompleted;
        missionChallengeClient.OnChallengeRewarded += OnMissionChallengeRewarded;
        
		// BentoSocialUI exposes a static event, so this handler stays attached until OnDestroy
		// removes it.
		BentoSocialUI.OnSocialLoginComplete += OnSocialLoginComplete;

        // The boot event is sent only after all subscriptions are in place, and IsInitialized is
        // set after it, so the flag is true only once setup is complete.
        TrackEvent("BootStarted", 0, string.Empty, null);
        
        IsInitialized = true;
	}
	
	void OnDestroy()
	{
        // Each group of removals sits behind an existence check, so that during shutdown teardown
        // only touches singletons that are still present.
        if (Singleton<EventBus>.Exists)
        {
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnPurchaseCompleted>(OnPurchaseCompleted);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnWorldSelected>(OnWorldSelected);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnWorldFinished>(OnWorldFinished);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnWorldUnlocked>(OnWorldUnlocked);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnLocationSelected>(OnLocationSelected);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnLocationFinished>(OnLocationFinished);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnLocationUnlocked>(OnLocationUnlocked);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnQuestSelected>(OnQuestSelected);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnStorySelected>(OnStorySelected);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnQuestStarted>(OnQuestStarted);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnMatchStart>(OnMatchStart);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnMatchEnd>(OnMatchEnd);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnMatchRevive>(OnMatchRevive);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnPVPMatchStart>(OnPVPMatchStart);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnPVPMatchEnd>(OnPVPMatchEnd);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnPVPGetPlayerData>(OnPVPGetPlayerData);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnPVPGetOpponents>(OnPVPGetOpponents);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnPVPPeriodRewardsDisplayed>(OnPVPPeriodRewardsDisplayed);

            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnStoryEnd>(OnStoryEnd);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnWaveEnd>(OnWaveEnd);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnGameplayComplete>(OnGameplayComplete);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnPlayerLevelUp>(OnPlayerLevelUp);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnTutorialEvent>(OnTutorialEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnGachaScreenOpened>(OnGachaScreenOpened);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnGachaTriggered>(OnGachaTriggered);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnItemPurchased>(OnItemPurchased);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnItemSold>(OnItemSold);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.LoadTimeEvent>(LoadTimeEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.TalismanEvent>(OnTalismanEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.CharacterEvent>(OnCharacterEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnEconomyEvent>(OnEconomyEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnCharacterSlotAdded>(OnCharacterSlotAdded);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnTalismanSlotAdded>(OnTalismanSlotAdded);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnRedeemCodeSuccess>(OnRedeemCodeSuccess);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnDailyReward>(OnDailyReward);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnSocialEvent>(OnSocialEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnScreenViewedEvent>(OnScreenViewedEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnNewsRequestedEvent>(OnNewsEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.OnSacrificeStart>(OnSacrificeStartEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.SacrificeEvent>(OnSacrificeEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.VortexEvent>(OnVortexEvent);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.CollectFragmentEvent>(OnCollectFragment);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.ClaimItemFragmentEvent>(OnClaimItemFromFragment);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.ConvertFragmentEvent>(OnConvertFragment);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.BNWUnlockEvent>(OnBNWUnlocked);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.IntervalRewardClaimEvent>(OnIntervalRewardClaimed);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.IntervalRewardFirstInteractionEvent>(OnIntervalRewardFirstInteraction);
            Singleton<EventBus>.Instance.RemoveListener<Lornetro.Events.EventRewardClaimEvent>(OnEventRewardClaimed);
        }

        // Handlers on the online manager and the challenge clients are detached only when
        // GameAccountManager exists; otherwise this block is skipped entirely.
        if (GameAccountManager.Exists)
        {
            BlackcombOnlineManager.Instance.onLoginSuccess -= HandleOnLoginSucceeded;
            BlackcombOnlineManager.Instance.onLogoutSuccess -= HandleOnLogoutSucceeded;

            var dailyChallengeClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient;
            dailyChallengeClient.OnDailyChallengeCompleted -= OnDailyChallengeCompleted;
            dailyChallengeClient.OnDailyChallengeRewarded -= OnDailyChallengeRewarded;

            var missionChallengeClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.MissionChallengeClient;
            missionChallengeClient.OnChallengeCompleted -= OnMissionChallengeCompleted;
            missionChallengeClient.OnChallengeRewarded -= OnMissionChallengeRewarded;
        }
        if(Singleton<BlackcombLoginFlow>.Exists)
        {
            Singleton<BlackcombLoginFlow>.Instance.onPlayerStartSucceed -= OnPlayerStartSucceeded;
        }
        // This removal runs unconditionally, because a static event would otherwise keep a
        // reference to this destroyed component.
        BentoSocialUI.OnSocialLoginComplete -= OnSocialLoginComplete;
		
		// Saving runs last, and is skipped when Start never ran or ResetStaticVariables cleared
		// the data.
		if (analyticsData != null)
		{
			analyticsData.WriteSavedData();
		}
	}

    /// <summary>
    /// Unity calls this with true when the app goes to the background and with false when it
    /// returns; nothing is tracked before Start or after a reset.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (analyticsData != null)
        {
            if (isPaused)
            {
                // The order is deliberate: persist local data, refresh user attributes, record the
                // pause, then flush, so the pause event and attributes are pushed out before the
                // app may be suspended.
                analyticsData.WriteSavedData();
                SetUserAttributes();
                TrackEvent("AppPaused", 0, string.Empty, null);
                ForceFlushEvents();
            }
            else
            {
                // Resuming only records an event; nothing is reloaded, because the in-memory data
                // object is still current.
                TrackEvent("AppResumed", 0, string.Empty, null);
            }
        }
    }
    
    /// <summary>
    /// Runs when the login flow reports the player started; it hooks screen tracking and sends user
    /// attributes.
    /// </summary>
    private void OnPlayerStartSucceeded()
    {
        if (ScreenManager.Instance != null)
        {
            // The handler is subscribed and then called once right away, so the screen already on
            // top is recorded and not only screens pushed later. Nothing here removes this
            // subscription, so repeated starts would add it again.
            ScreenManager.Instance.ScreenPushed += HandleScreenPushed;
            HandleScreenPushed();
        }

        // Attributes are sent here even when ScreenManager is missing, since this call sits
        // outside the null check.
        SetUserAttributes();
    }

    void HandleOnLoginSucceeded(online.common.services.accounts.LoginResponse resp)
    {
        // Uses the NavigatorAnalytics singleton, not the navAnlyticsProvider field, and tags the
        // retention event with the online manager's login user ID.
        if (Singleton<NavigatorAnalytics>.Instance != null)
            Singleton<NavigatorAnalytics>.Instance.TrackRetentionEvent(BlackcombOnlineManager.Instance.LoginUserId, "Login");
    }

    void HandleOnLogoutSucceeded(online.common.services.accounts.LoginResponse resp)
    {
        // Records a plain logout event with no value or payload, using the same argument pattern
        // as the boot and pause events.
        TrackEvent("Logout", 0, string.Empty, null);
    }

    void OnSocialLoginComplete()
    {
        // Social login completion is not tracked directly; it is re-sent through the bus as a
        // tutorial event tagged "google_login", so it reaches OnTutorialEvent through the listener
        // attached in Start.
        Singleton<EventBus>.Instance.Send<Lornetro.Events.OnTutorialEvent>(new Lornetro.Events.OnTutorialEvent("google_login"));
    }

    /// <summary>
    /// Takes the current top screen from ScreenManager and passes its name to AdvanceState; it does
    /// nothing when there is no ScreenManager instance or no top screen.
    /// </summary>
    void HandleScreenPushed()
    {
        if (ScreenManager.Instance != null)
        {
            UIScreen screen = ScreenManager.Instance.GetTopScreen ();
            if (screen != null)
            {
                AdvanceState (screen.name);
            }
        }
    }
}
