/*
 * Runs the world map screen: pushing it registers the screen, reads the transition payload,
 * activates the world's map, settles the difficulty and then hands off to the dialog step. A quest
 * deep link sets the difficulty from its event and skips dialogs. Otherwise a newly unlocked
 * location can play its unlock animation first, and front-end dialogs run through TriggerDialog.
 * Every path ends in OnDialogsComplete, which shows the currency overlay and reward markers, then
 * either asks a guest for a name or opens the deep-linked quest. The flags inTransition,
 * isShowingPopup and onDialogsCompletedProcessed are shared by these steps and gate clicks, the
 * back button and repeated completion.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using System.Linq;
using Lornetro.Events;
using TalviNia;
using TalviNia.Tags;
using blackcomb.common.services;
using blackcomb.common.services.quest;
using blackcomb.client.services;
using Object = UnityEngine.Object;
using PathologicalGames;

public class WorldScreen : BlackcombScreen
{
#region Protected Fields

    /// <summary>
    /// Its alpha doubles as a visibility flag: while it is 0, OnBackWithPayload and Update ignore
    /// back navigation, so the screen can't be left mid-animation or mid-intro.
    /// </summary>
    [RagTag("Container")]
    UIWidget mainContainer;

    [RagTag("Location_Label")]
    UILabel locationLabel;

    [RagTag("Difficulty_Label")]
    UILabel difficultyLabel;

	[RagTag("Progress_Label")]
	UILabel progressLabel;

    [RagTag("Difficulty_Btn")]
    UIPopupList difficultyBtn;

    [RagTag("DifficultyNotificationLabel")]
    UILabel difficultyNotificationLabel;

    [RagTag("BackgroundFade")]
    UISprite backgroundFade;

    /// <summary>
    /// Parent transform under which ShowLocationRewardMarkers spawns each reward marker view.
    /// </summary>
    [RagTag("LocationRewardMarkers")]
    Transform locationRewardParent;

    [RagTag("CutSceneManager")]
    CutSceneManager csManager;

    /// <summary>
    /// Pool that supplies and takes back LocationRewardView objects; TriggerDialog also passes it
    /// to the dialog cut scene.
    /// </summary>
    [RagTag("WorldUIGameobjectPool")]
    SpawnPool spawnPool;

    /// <summary>
    /// Set true just before BlockTransitionOnLock pushes a popup and set false by that popup's
    /// callback; while true, LocationClick ignores every click.
    /// </summary>
    public bool isShowingPopup;

#endregion

#region Private Fields

    /// <summary>
    /// Taken from the payload in OnEnterScreen; most methods below read it without a null check, so
    /// they rely on that step having run.
    /// </summary>
    SimWorldDefinition worldDef;
	MapController mapController;
    LocationManager locationManager;
	/// <summary>
	/// Reset and started when entry begins, stopped after setup; its elapsed seconds are sent as a
	/// location map load time event.
	/// </summary>
	System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
    /// <summary>
    /// Markers spawned by ShowLocationRewardMarkers; ClearLocationRewardMarkers returns each to the
    /// pool and empties the list.
    /// </summary>
    List<LocationRewardView> activeLocationRewardMarkers = new List<LocationRewardView>();

    /// <summary>
    /// Only DebugTriggerDialog reads this; -1 makes TriggerDialog use the map's current difficulty
    /// instead of a definition id.
    /// </summary>
    public int worldDifficultyId = -1;
    WorldScreenModelPayload payload;

    /// <summary>
    /// Set true in OnPush and set false only by TriggerDialog right before it calls
    /// OnDialogsComplete; while true with input disabled, location clicks are dropped.
    /// </summary>
    public bool inTransition;
    /// <summary>
    /// Copied from the payload; makes TriggerDialog play dialogs even when they count as already
    /// displayed, and is cleared once that check has been passed.
    /// </summary>
    public bool forceDialogDisplay;

    public PlayAudioSource onUnlockedLocationClick;
    public PlayAudioSource onLockedLocationClick;

#endregion

    /// <summary>
    /// Assigned in OnEnterScreen only when a payload is present; the unlock, clear and redirect
    /// checks below use it.
    /// </summary>
    BlackcombQuestClient _questClient;

#region Protected Methods

    /// <summary>
    /// Coroutine started by OnPush. The order matters: the map must be active before MapController
    /// and LocationManager are fetched, the difficulty must be final before labels and the popup
    /// are filled, and input comes back only after the dialog step has started.
    /// </summary>
    IEnumerator OnEnterScreen()
	{
        // Re-armed on each entry so OnDialogsComplete does its work once per visit.
        onDialogsCompletedProcessed = false;

        // Drops markers left over from a previous visit before any new ones can be spawned.
        ClearLocationRewardMarkers();

		timer.Reset();
		timer.Start();

        ScreenManager.Instance.DisableInput();

        // The cast gives null for any other payload type, and then none of the setup below runs.
        payload = Singleton<ScreenTransitioner>.Instance.GetScreenModelPayload() as WorldScreenModelPayload;

        if(payload != null)
        {
            _questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
            forceDialogDisplay = payload.forceDisplayDialog;

            worldDef = payload.screenSimDefinition as SimWorldDefinition;
            locationLabel.text = LocManager.Instance.GetLocString(worldDef.name);
			// The service lookups that follow run only after this map activation has finished.
			yield return StartCoroutine(Singleton<ScreenTransitioner>.Instance.ActivateMainScreenMap(worldDef));

            mapController = BlackcombServiceLocator.Get<MapController>();
            locationManager = BlackcombServiceLocator.Get<LocationManager>();
            // Paired with ClearInteraction in OnPop.
            locationManager.SetForInteraction(this);

            // quest deep links already have their difficulty set ( via the payload), so we dont need to go through figuring of things, 
            // otherwise we need to find the right difficulty( and animation), and trigger it
            if(payload.eventDef != null)
            {
                // OnDifficultyChange returns false and changes nothing when the event's difficulty
                // is already current; if that difficulty is locked it shows the locked popup
                // instead.
                OnDifficultyChange( GetDifficultyType( payload.eventDef.Location.Difficulty ) );

                // if the transistion screen is open at this point, we need to close here, because we will open the quest screen, anyway
                // otherwise the transitions screen will get unloaded before we happen to close it at the end
                if( ScreenManager.Instance.GetScreenOverlay<LoadingScreen>() != null)
                {
                    ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
                }
            }
            else
            {
                 // Get the most recently unlocked location
                SimLocationDefinition lastUnlockedLocation = MapController.GetLastUnlockedLocation(worldDef);

                if (payload.animate && lastUnlockedLocation != null)
                {
                    // Trigger the new location unlocked event.
                    Singleton<EventBus>.Instance.Send(new OnLocationUnlocked(lastUnlockedLocation));
                    // Set the last selected location so we don't load into some previous location
                    Singleton<ScreenTransitioner>.Instance.SetLastSelectedLocationDef(lastUnlockedLocation.World, lastUnlockedLocation);

                    // Sets the map straight to the unlocked location's difficulty, bypassing
                    // OnDifficultyChange with its lock check and dialog start.
                    mapController.SetDifficultyFromDef(lastUnlockedLocation.Difficulty);
                    locationManager.SetForTransitionAnimation();

                    difficultyLabel.text = LocManager.Instance.GetLocString(mapController.difficultyState.ToString());

                    mapController.DisableMapCameraControls();

                    // Hide world screen until animation is done.
                    if (mainContainer != null)
                    {
                        // Hidden for the whole animation; restored after PlayTransitionAnimation
                        // completes.
                        mainContainer.alpha = 0.0f;
                    }

                    //Hide social overlay so it won't cover location name.
                    ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();
                    
            		// Waits for the screen transition to finish so the loading overlay is hidden
            		// and the animation starts only once the map is on screen.
            		while (Singleton<ScreenTransitioner>.Instance.transitionInProgress)
                	{
                    	yield return null;
                	}

                    if ( ScreenManager.Instance.GetScreenOverlay<LoadingScreen>() != null)
                    {
                        ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
                    }

                    // Start playing specific transition animation.
                    yield return StartCoroutine(locationManager.PlayTransitionAnimation());  
                    
                    if (mainContainer != null)
                    {
                        mainContainer.alpha = 1.0f;
                    }
                }
                else
                {
                    // Hide loading screen.
                    if ( ScreenManager.Instance.GetScreenOverlay<LoadingScreen>() != null)
                    {
                        ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
                    }
                }
            }

            //Initialize the difficulty label
            difficultyLabel.text = LocManager.Instance.GetLocString(mapController.difficultyState.ToString());
                
            // Re-enable camera controls.
            mapController.EnableMapCameraControls();

            AppState.ChangeAppState(AppStates.Loading);

            // Update set difficulty button currrent setting.
            SetDifficultyButton();

            OnInitialized();

            // Sent before the dialog step, which later sends the matching end event or runs
            // dialogs.
            BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.FE_DIALOGUE_START);

            // Trigger dialog unless a quest is opened directly.
            if (payload.eventDef == null)
            {
                // Not awaited: input is re-enabled below while dialogs may still be starting;
                // TriggerDialog calls OnDialogsComplete when it ends.
                StartCoroutine(TriggerDialog());
            }
            else
            {
                // Deep links skip dialogs; OnDialogsComplete then opens the linked quest for a
                // non-guest player.
                OnDialogsComplete();
            }
            
            ScreenManager.Instance.EnableInput();

            UpdateDifficultyNotificationLabel();
            
            UpdateProgressLabel();

            timer.Stop ();
            Singleton<EventBus>.Instance.Send(new LoadTimeEvent(LoadTimeType.LocationMapLoad, timer.Elapsed.TotalSeconds));

            yield return null;
        }
    }

	/// <summary>
	/// Shows collected over total skulls for the current difficulty, e.g. 3 of 12 gives "3 / 12";
	/// does nothing when the label isn't bound.
	/// </summary>
	void UpdateProgressLabel()
	{
		if (progressLabel != null)
		{
			int skullsCount = 0;
			int totalSkulls = 0;
			WorldProgress.GetSkullProgress( worldDef, mapController.difficultyState.ToString(), out skullsCount, out totalSkulls );

			progressLabel.text = skullsCount + " / " + totalSkulls;
		}
	}
	
    [ContextMenu("Execute Intro")]
    void TestExecuteIntro()
    {
        StartCoroutine(StartWorldIntroSequence());
    }

    /// <summary>
    /// Matches the definition's difficulty string against the enum names; "Easy" and "Medium" map
    /// to themselves and any other string, including an unexpected one, falls through to Hard.
    /// </summary>
    public static MapController.MapDifficultyType GetDifficultyType(SimWorldDifficultyDefinition simWorldDifficultyDefinition)
    {
        if(simWorldDifficultyDefinition.difficulty == MapController.MapDifficultyType.Easy.ToString())
            return MapController.MapDifficultyType.Easy;
        else if(simWorldDifficultyDefinition.difficulty == MapController.MapDifficultyType.Medium.ToString())
            return MapController.MapDifficultyType.Medium;
        else
            return MapController.MapDifficultyType.Hard;
    }

    /// <summary>
    /// Disables input and camera controls, waits for the intro camera, then for the world name cut
    /// scene, and only then restores both.
    /// </summary>
    IEnumerator StartWorldIntroSequence()
    {
        // Turning the object off then on makes Unity run its disable and enable handling again
        // even if it was already active.
        backgroundFade.gameObject.SetActive(false);
        backgroundFade.gameObject.SetActive(true);

        ScreenManager.Instance.DisableInput();

        // Disable camera controls.
        mapController.DisableMapCameraControls();

        // Trigger camera intro.
        mapController.TriggerIntroCamera();
        while (mapController.IsPlayingIntro == true)
        {
            yield return null;
        }

	    CutScene cutScene = CutSceneFactory.WorldNameCutScene(LocManager.Instance.GetLocString(worldDef.name), "", csManager.transform);
        csManager.EnqueueCutSceneElement(cutScene);

        // Wait while cut scene is playing through.
        while (csManager.IsProcessing == true)
        {
            yield return null;
        }

        // Enable camera controls.
        ScreenManager.Instance.EnableInput();
        mapController.EnableMapCameraControls();
    }

    /// <summary>
    /// inTransition is set before anything else so clicks arriving during setup are dropped;
    /// registering lets other code find this screen through the service locator.
    /// </summary>
    public override void OnPush()
    {
        inTransition = true;
        //For All Screens that Show this Screen: Load Data Sets in OnPush
        base.OnPush();

        BlackcombServiceLocator.Register<WorldScreen>( this );

        StartCoroutine(OnEnterScreen());
    }

    /// <summary>
    /// Mirrors OnPush: unregisters, releases the location manager and drops map focus, then stops
    /// the background audio loop.
    /// </summary>
    public override void OnPop()
    {
        BlackcombServiceLocator.Unregister<WorldScreen>();

        if(locationManager)
        {
            locationManager.ClearInteraction();
        }

        base.OnPop();

        // Disable map visibility.
        if (mapController)
        {
            mapController.MapControllerLoseFocus();
        }

        Singleton<AudioManager>.Instance.StopPlayingBackgroundAudioSFXLoop();
    }

    /// <summary>
    /// Also unregisters here so a screen destroyed without being popped isn't left in the service
    /// locator.
    /// </summary>
    protected override void OnDestroy() {
		BlackcombServiceLocator.Unregister<WorldScreen>();
		base.OnDestroy();
	}
	
	/// <summary>
	/// Rebuilds the difficulty popup from localized names and installs a handler that compares the
	/// selected text with those names, so the item texts and the handler's comparisons must come
	/// from the same lookups.
	/// </summary>
	void SetDifficultyButton()
	{
        string easy = LocManager.Instance.GetLocString(MapController.MapDifficultyType.Easy.ToString());
        string medium = LocManager.Instance.GetLocString(MapController.MapDifficultyType.Medium.ToString());
        string hard = LocManager.Instance.GetLocString(MapController.MapDifficultyType.Hard.ToString());

        difficultyBtn.Clear();
        difficultyBtn.AddItem(easy);
        difficultyBtn.AddItem(medium);
        difficultyBtn.AddItem(hard);

        difficultyBtn.value = LocManager.Instance.GetLocString(mapController.difficultyState.ToString());

        // Captured by the handler as the last accepted selection; a rejected selection is reset to
        // it.
        string currentSetting = easy;

        // Cleared before adding because this runs on every entry, and handlers would otherwise
        // stack up.
        difficultyBtn.onChange.Clear();
		difficultyBtn.onChange.Add(new EventDelegate(delegate() {

            bool difficultyChanged = false;

            if (difficultyBtn.value == easy)
            {
                difficultyChanged = OnDifficultyChange(MapController.MapDifficultyType.Easy);
            }

            if (difficultyBtn.value == medium)
            {
                difficultyChanged = OnDifficultyChange(MapController.MapDifficultyType.Medium);
            }

            if (difficultyBtn.value == hard)
            {
                difficultyChanged = OnDifficultyChange(MapController.MapDifficultyType.Hard);
            }

            // True only when the difficulty actually changed, i.e. it was different and unlocked.
            if(difficultyChanged)
            {
                difficultyLabel.text = LocManager.Instance.GetLocString(mapController.difficultyState.ToString());

                // Deselect the UI button
                difficultyBtn.SendMessage("OnHover", false);
    
                currentSetting = difficultyBtn.value;
            }
            else
            {
                // A different value that wasn't accepted was a locked choice, so it gets the
                // locked sound; the same value simply releases the button.
                if (difficultyBtn.value != currentSetting)
                {
                    if ( onLockedLocationClick != null )
                        onLockedLocationClick.TriggerAudio();
                }
                else
                {
                    // Deselect the UI button
                    if (!inTransition)
                        difficultyBtn.SendMessage("OnPress", false);
                }
                
                difficultyBtn.value = currentSetting;
            }

			UpdateProgressLabel();
		}));
	}

    /// <summary>
    /// Linear search of the world's difficulties by enum name; returns null when none matches.
    /// </summary>
    SimWorldDifficultyDefinition GetWorldDifficultyDef(MapController.MapDifficultyType state)
    {
        List<SimWorldDifficultyDefinition> difficulties = worldDef.Difficulties;

        for (int i = 0; i < difficulties.Count; i++)
        {
            if (difficulties[i].difficulty == state.ToString())
            {
                return difficulties[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns true only for a new and unlocked difficulty. A locked one pushes a popup and returns
    /// false; the same one returns false silently.
    /// </summary>
    public bool OnDifficultyChange(MapController.MapDifficultyType state)
	{
        if(state == mapController.difficultyState)
        {
            return false;
        }

        SimWorldDifficultyDefinition worldDifficulty = GetWorldDifficultyDef(state);

        if (!worldDifficulty.IsUnlocked(_questClient))
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>()
                .Fill(LocManager.Instance.GetLocString("POPUP_LOCKED_LOCATION"), LocManager.Instance.GetLocString("DIFFICULTY_LOCKED"));
            return false;
        }

	    mapController.SetDifficultyFromDef(worldDifficulty);
        // Stores the enum's numeric value on the world definition before the autoplay settings are
        // saved.
        worldDef.difficulty = (int)state;
        AutoplayManager.SaveAutoplaySettings();
        

        // trigger the dialog, which has to happen after setting Difficulty, and trigger location changes, so it's its own thing
        StartCoroutine(TriggerDialog(-1));

        locationManager.Initialize(worldDef);

        UpdateDifficultyNotificationLabel();

        return true;
	}

	/// <summary>
	/// Dropped while entry setup still holds input or a lock popup is open. Otherwise it resolves
	/// the locator for the current difficulty, remembers the selection, centres the camera and
	/// tries to open the location.
	/// </summary>
	public void LocationClick(int locationId, Transform locTransform)
	{
        if ((inTransition && !ScreenManager.Instance.InputEnabled) || isShowingPopup)
        {
            return;
        }

        SimLocationDefinition locationDef = locationManager.GetLocationDefinitionForLocator(mapController.difficultyState.ToString(), locationId);
        if (locationDef != null)
            Singleton<ScreenTransitioner>.Instance.SetLastSelectedLocationDef(locationDef.World, locationDef);
        mapController.CameraLookAt(locTransform.position);

        backgroundFade.gameObject.SetActive(false);

        if (locationDef != null)
            TransitionToLocationQuest(locationDef);
	}
	
    /// <summary>
    /// Plays the locked sound, then handles a HiddenLocked location through its redirect quest; a
    /// HiddenLocked location whose first event isn't a redirect quest gets only the sound. Every
    /// other locked state shows the fallback popup.
    /// </summary>
    void BlockTransitionOnLock(SimLocationDefinition locationDef)
    {
        if (onLockedLocationClick != null)
            onLockedLocationClick.TriggerAudio();

        // HiddenLocked means the location is skipped and it has a redirect secret quest to check
        if (locationDef.defaultState == SimLockState.HiddenLocked)
        {
            SimTunableObject firstEvent = locationDef.Events.FirstOrDefault();
            SimQuestDefinition questDef = null;

            if (firstEvent == null)
            {
                GARLETORDebug.LogError(string.Format("WorldScreen:BlockTransitionOnLock, couldn't find any reds for hidden unlocked location: {0}", locationDef.id));
                return;
            }

            // The first event may not be a quest, in which case the cast yields null.
            questDef = locationDef.Events.FirstOrDefault() as SimQuestDefinition;
            List<ProgressionFunctionInfo> lockContexts = new List<ProgressionFunctionInfo>();

            if (BlackcombQuestValidator.IsRedirectQuest(questDef))
            {
                // Replaces the location's quest with the secret redirect target, and that target's
                // lock state decides what happens next.
                questDef = _questClient.GetSecretLocationRedirectQuest(questDef.id);

                if (!questDef.IsUnlocked(_questClient, lockContexts))
                {
                    // A non-negative result selects the skull popup; the result fills the quantity
                    // slot and the current skull count fills the total.
                    int factionId = _questClient.IsLockedBySkullCount(lockContexts);
                    if (factionId >= 0)
                    {
                        isShowingPopup = true;
                        ScreenManager.Instance.PushScreen<GenericPopupThree>()
                            .FillTemp(
                                LocManager.Instance.GetLocString("POPUP_MISSING_SKULL_TITLE"),
                                LocManager.Instance.GetSubstitutedLocString("POPUP_MISSING_SKULL_DESC", new[] { "quantity", "quantity_total" },
                                    factionId, _questClient.SkullCount()), true, "OK",
                                () =>
                                {
                                    isShowingPopup = false;
                                });
                    }
                    else
                    {
                        isShowingPopup = true;
                        // the redirect quest isn't initialized, show a generic message
                        ScreenManager.Instance.PushScreen<GenericPopupThree>()
                            .Fill(
                                LocManager.Instance.GetLocString("POPUP_MISSING_EVENT_TITLE_FALLBACK"),
                                LocManager.Instance.GetLocString("POPUP_MISSING_EVENT_DESC_FALLBACK"), 
                                true, "OK",
                                () => { isShowingPopup = false; });
                    }
                    return;
                }
                
                // The redirect target is unlocked, so the location opens even though it is still
                // locked itself.
                OpenLocation(locationDef);
            }
        }
        else
        {
            isShowingPopup = true;
            ScreenManager.Instance.PushScreen<GenericPopupOne>()
                .Fill(LocManager.Instance.GetLocString("POPUP_MISSING_EVENT_TITLE_FALLBACK"), LocManager.Instance.GetLocString("POPUP_MISSING_EVENT_DESC_FALLBACK"), 
                     () => { isShowingPopup = false; }, true);
        }
    }

    /// <summary>
    /// Routes a click to the lock handling or to OpenLocation, based on the location's unlock state
    /// in the current quest client.
    /// </summary>
    void TransitionToLocationQuest(SimLocationDefinition locationDef)
    {
        BlackcombQuestClient questClient = BlackcombOnlineManager.Instance.Client.QuestClient;

        if (!locationDef.IsUnlocked(questClient))
        {
            BlockTransitionOnLock(locationDef);
        }
        else
        {
            OpenLocation(locationDef);
        }
    }

    /// <summary>
    /// Opens the quest screen for the location, unless its first event is a redirect quest with a
    /// known target. In that case it returns home with a payload that opens the secret location's
    /// first event.
    /// </summary>
    void OpenLocation(SimLocationDefinition locationDef)
    {
        SimTunableObject firstEvent = locationDef.Events.FirstOrDefault();
        SimQuestDefinition questDef = null;

        if (firstEvent == null)
        {
            GARLETORDebug.LogError(string.Format("WorldScreen:BlockTransitionOnLock, couldn't find any reds for hidden unlocked location: {0}", locationDef.id));
            return;
        }

        questDef = locationDef.Events.FirstOrDefault() as SimQuestDefinition;

        if (questDef != null && BlackcombQuestValidator.IsRedirectQuest(questDef))
        {
            SimQuestDefinition redirect = _questClient.GetSecretLocationRedirectQuest(questDef.id);
            // No redirect target means the location is treated as an ordinary one.
            if (redirect == null)
            {
                GoToQuestScreen(locationDef);
            }
            else
            {
                SimLocationDefinition secretLocationDef = (SimLocationDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Location, GlobalVars.GetSecretLocationId());
                SimTunableObject secretEvent = secretLocationDef.Events.FirstOrDefault();

                //we need to go back to the home screen to pop those 2 screens( QuestScreen and this) off of the stack, otherwise the home screen goes here when you hit back
                HomeScreenModelPayload homePayload = new HomeScreenModelPayload()
                {
                    transitionTo = HomeScreenModelPayload.HomeScreenTransitionType.Home,
                    openQuestId = secretEvent.id
                };
                
                // Going home clears both this screen and the quest screen off the stack; this does
                // nothing while a cut scene runs or the container is hidden.
                OnBackWithPayload(homePayload);
            }
        }
        else
        {
            if (onUnlockedLocationClick != null)
                onUnlockedLocationClick.TriggerAudio();

            GoToQuestScreen(locationDef);
        }
    }
    
    /// <summary>
    /// A null questId opens the location without preselecting a quest; the deep link path passes
    /// the event's id.
    /// </summary>
    void GoToQuestScreen(SimLocationDefinition locationDef, int? questId = null)
    {
        QuestScreenModelPayload payload = new QuestScreenModelPayload()
        {
            screenSimDefinition = locationDef,
            questId = questId
        };

        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<QuestScreen>(payload);

        // Trigger location selected event.
        Singleton<EventBus>.Instance.Send(new OnLocationSelected(locationDef));
    }

    [RagTagButton("DropInfo_Btn")]
    public void DropInfoButton()
    {
        // No popup is shown when the current difficulty has no definition.
        SimWorldDifficultyDefinition definition = GetWorldDifficultyDef( mapController.difficultyState );

        if( definition != null )
        {
            DropInfoPopup dropInfoPopup = ScreenManager.Instance.PushScreen<DropInfoPopup>();
            dropInfoPopup.Configure( definition.DropInfo );
        }
    }
    
    /// <summary>
    /// Deactivates the map object before starting the transition to the home screen.
    /// </summary>
    void GoToHomeScreen(HomeScreenModelPayload homePayload = null)
	{
        if (mapController != null)
        {
            // Disable map visibility.
            mapController.gameObject.SetActive(false);
        }

        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(homePayload, true);
	}
	
	[RagTagButton("Back_Btn")]
	public void OnBackButton()
	{
	    // IsTransitioning comes from the base class; back presses during a transition are ignored.
	    if (!IsTransitioning)
	    {
            OnBackWithPayload(null);
        }
	}

    void OnBackWithPayload(HomeScreenModelPayload homePayload = null)
    {
        // Leaving is allowed only when no cut scene is active and the container isn't hidden.
        if (csManager.CurrentCutScene == null || csManager.CurrentCutScene.IsComplete)
        {
            if (mainContainer == null || mainContainer.alpha != 0.0f)
            {
                GoToHomeScreen(homePayload);
            }
        }
    }
	
    /// <summary>
    /// Uses worldDifficultyId, which at its default -1 means the current difficulty.
    /// </summary>
    public void DebugTriggerDialog()
    {
        StartCoroutine(TriggerDialog(worldDifficultyId));
    }

    /// <summary>
    /// Rebuilds reward markers for the current difficulty. A location is skipped when it has no
    /// scene object, no marker definition or is cleared, when the marker's quest isn't among its
    /// events, or when that quest or story is cleared.
    /// </summary>
    void ShowLocationRewardMarkers()
    {
        ClearLocationRewardMarkers();

        SimWorldDifficultyDefinition worldDifficulty = GetWorldDifficultyDef(mapController.difficultyState);
        List<SimLocationDefinition> locations = worldDifficulty.Locations;
        Dictionary<int, SimTunableObject> locationRewardMarkers = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.LocationRewardMarker);
        

        for (int i = 0; i < locations.Count; ++i)
        {
            SimLocationDefinition locationDef = locations[i];
            Location loc = locationManager.GetLocationByLocator(locationDef.locator);
            // Scans every marker definition for each location and takes the first whose locationId
            // matches.
            SimLocationRewardMarkerDefinition locationMarkerDef = locationRewardMarkers.Select(
                kvp => kvp.Value as SimLocationRewardMarkerDefinition).FirstOrDefault(def => def.locationId == locationDef.id);
            
            if (loc == null || locationMarkerDef == null || locationDef.IsCleared(_questClient))
            {
                continue;

            }

            SimEventBaseDefinition questEvent = locationDef.Events.Select(evt => evt as SimEventBaseDefinition).FirstOrDefault(evt => evt.id == locationMarkerDef.questId);

            if (questEvent == null)
            {
       
                continue;
            }

            SimQuestDefinition questDefinition = questEvent as SimQuestDefinition;
            SimStoryDefinition storyDefinition = questEvent as SimStoryDefinition;

            if (questDefinition != null && questDefinition.IsCleared(_questClient))
            {
              
                continue;
            }
            if (storyDefinition != null && storyDefinition.IsCleared(_questClient))
            {
               
                continue;
            }
            SimDataTypes evtType = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(locationMarkerDef.itemDefId);

            // SimDataTypes.ResourceType does not exist on the client, so create a fake item for the UI
            SimItemDefinition itemDef;
            ItemViewModel itemViewModel;
            // Resource types have no client definition, so a placeholder item carrying only the id
            // is built for the view.
            if (evtType == SimDataTypes.ResourceType)
            {
                itemDef = new SimItemDefinition(evtType)
                {
                    id = (int)locationMarkerDef.itemDefId
                };

                itemViewModel = new ItemViewModel(itemDef, InventoryTools.ItemDefIdToSimLootType(locationMarkerDef.itemDefId));
            }
            else
            {
                itemDef = (SimItemDefinition)GameLoader.DataManager.GetTunableObjectOfType(evtType, (int)locationMarkerDef.itemDefId);
                itemViewModel = new ItemViewModel(itemDef);
            }

            // Each view is parented under locationRewardParent and follows the location's
            // transform given to Configure.
            LocationRewardView rewardObj = spawnPool.Spawn("LocationRewardView", locationRewardParent).GetComponent<LocationRewardView>();
            rewardObj.Configure(itemViewModel, loc.transform, locationMarkerDef, spawnPool);

            activeLocationRewardMarkers.Add(rewardObj);
        }
    }

    /// <summary>
    /// Resets each view, despawns it back under the pool's transform, then empties the list; runs
    /// on entry, before each rebuild and on leave.
    /// </summary>
    void ClearLocationRewardMarkers()
    {
        for (int i = 0 ; i < activeLocationRewardMarkers.Count; i++)
        {
            LocationRewardView locationRewardMarker = activeLocationRewardMarkers[i];
            locationRewardMarker.Reset();

            spawnPool.Despawn(locationRewardMarker.transform, spawnPool.transform);
        }
        activeLocationRewardMarkers.Clear();
    }

    /// <summary>
    /// Resolves a difficulty, then decides whether to play its front-end dialogs. They count as
    /// already shown when DialogService says so or the world's first quest has been played, and
    /// forceDialogDisplay overrides that.
    /// </summary>
    IEnumerator TriggerDialog(int difficultyId = -1)
    {
        // Get the specific world difficulty definition.
        SimWorldDifficultyDefinition worldDifficulty;
        if (difficultyId == -1)
        {
            worldDifficulty = GetWorldDifficultyDef(mapController.difficultyState);
        }
        else
        {
            worldDifficulty = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.WorldDifficulty, difficultyId) as SimWorldDifficultyDefinition;
        }

        if (worldDifficulty != null)
        {
            // First visit example: the service says to display and the first quest isn't played,
            // so alreadyDisplayed stays false and dialogs run.
            bool alreadyDisplayed = !DialogService.ShouldDisplayFrontEndDialog(worldDifficulty.id);
            if (!alreadyDisplayed)
            {
                SimQuestDefinition firstQuest = worldDef.GetFirstQuest();
				alreadyDisplayed = firstQuest.HasBeenPlayed(_questClient);
            }

            if (worldDifficulty == null || (alreadyDisplayed && !forceDialogDisplay))
            {
                //Display dialog tutorial triggered event now
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.FE_DIALOGUE_END);

                inTransition = false; //Set Transition to false to make sure to trigger OnDialogComplete
                OnDialogsComplete();
                yield break;
            }
            // If by some reason we did get here reset this flag
            forceDialogDisplay = false;

            List<Dialog> dialogList = DialogHelper.BuildDialogsForWorld(worldDifficulty);

            // With no dialogs, the intro and cut scene are skipped, but the difficulty is still
            // marked as displayed below.
            if (dialogList.Count > 0)
            {
                // Fade WorldScreen Container and Overlay Screen.
                if (mainContainer != null)
                {
                    mainContainer.alpha = 0.0f;
                }

                ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();

				// The container stays hidden through the camera intro and world name scene and
				// reappears before the dialog cut scene.
				yield return StartCoroutine (StartWorldIntroSequence ());

				// Unfade WorldScreen Container and Overlay Screen.
				if (mainContainer != null)
				{
					mainContainer.alpha = 1.0f;
				}

                CutScene cutScene = CutSceneFactory.GenericDialog(spawnPool, dialogList, csManager.transform, false);

                csManager.EnqueueCutSceneElement(cutScene);

                // Wait while cut scene is playing through.
                while (csManager.IsProcessing == true)
                {
                    yield return null;
                }
            }

            // Marked even when there were no dialogs, so later calls take the skip path.
            DialogService.MarkFrontEndDialogAsDisplayed(worldDifficulty.id);
            AutoplayManager.SaveAutoplaySettings();

            inTransition = false; //Set Transition to false to make sure to trigger OnDialogComplete
            OnDialogsComplete();

        }
    }

    /// <summary>
    /// Guards OnDialogsComplete, which can be reached from entry, difficulty changes and returns,
    /// so its work runs once until OnEnterScreen re-arms it.
    /// </summary>
    bool onDialogsCompletedProcessed;
    void OnDialogsComplete()
    {
        if (onDialogsCompletedProcessed)
        {
            return;
        }

        onDialogsCompletedProcessed = true; //doing this as registering for the OnDialogsClosed event when it already processed is no bueno

        if (ScreenManager.Instance.GetScreenOverlay<CurrencyOverlayScreen>() == null)
        {
            ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
        }
        // Reward markers are built only here, after dialogs have finished.
        ShowLocationRewardMarkers();

        // An empty login name is treated as a guest account.
        bool isGuest = string.IsNullOrEmpty(GameAccountManager.Instance.LoginUserName);

        if (isGuest)
        {
            //Once the dialog has been triggered, mark the tutorial as started
            ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.FE_SELECT_NAME_START);

            // Make sure the overlay is hidden so we don't step on each screen
            BlackcombScreenManager.PopOverlayIfPushed<CurrencyOverlayScreen>();

            // The name screen is pushed after the overlay is popped; its callback pops the screen
            // and clears itself so it runs once.
            BlackcombAddInfoAfterLoginScreen screen = BentoSocialUI.PushScreen<BlackcombAddInfoAfterLoginScreen>();
            screen.Setup(false);
            {
                screen.onUsernameSet = () =>
                {
                    screen.PopMe();
                    screen.onUsernameSet = null;

                    //Display social overlay after name was set
                    CurrencyOverlayScreen.UpdateSocialDisplay(false, true);

                    ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.FE_SELECT_NAME_END);
                };
            }
        }
        else
        {
            ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.FE_HOME_START);

            CurrencyOverlayScreen.UpdateSocialDisplay(false, true);

            // The deep linked quest opens only on the non-guest path.
            if (payload.eventDef != null)
            {
                GoToQuestScreen(payload.eventDef.Location, payload.eventDef.id);
            }
        }
    }

    /// <summary>
    /// Handles the device back button with the same guards as OnBackWithPayload.
    /// </summary>
    private void Update()
    {
        // Update back button handling elsewhere.
        if ((!mainContainer || mainContainer.alpha != 0.0f) && (csManager.CurrentCutScene == null || csManager.CurrentCutScene.IsComplete))
        {
            if (CheckBackButtonPress() && !IsTransitioning)
            {
                GoToHomeScreen();
            }
        }
    }

    /// <summary>
    /// Clears markers and drops map focus when another screen covers this one; OnReturn starts the
    /// dialog step again.
    /// </summary>
    public override void OnLeave(UIScreen toScreen)
	{
        ClearLocationRewardMarkers();
		base.OnLeave(toScreen);

        // Disable map visibility.
        if (mapController)
        {
            mapController.MapControllerLoseFocus();
        }
    }

    /// <summary>
    /// Shows the notification when any difficulty of the world is new; once one is found, the
    /// short-circuit skips the remaining checks.
    /// </summary>
    void UpdateDifficultyNotificationLabel()
    {
        if (difficultyNotificationLabel != null)
        {
            NotificationService notificationService = Singleton<NotificationService>.Instance;
            bool showNotification = false;
            for (int i = 0; i < worldDef.Difficulties.Count; i++)
            {
                showNotification = showNotification || notificationService.IsNewDifficulty(worldDef.Difficulties[i]);
            }
            
            if(showNotification)
                difficultyNotificationLabel.gameObject.SetActive(true);
            else
                difficultyNotificationLabel.gameObject.SetActive(false);
        }
    }
    
    public override void OnReturn(UIScreen fromScreen)
	{
        // go back to no currencyview social display since there shouldn't be a currency view when you are on the home screen
        CurrencyOverlayScreen.UpdateSocialDisplay(false, true);
        // Starts the dialog step again on return; OnDialogsComplete stays guarded by its flag
        // until the next entry.
        StartCoroutine(TriggerDialog());
		base.OnReturn(fromScreen);
	}

    #endregion
}
