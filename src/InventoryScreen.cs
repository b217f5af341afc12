/*
 * Runs the inventory screen, which shows either the local player's own characters and talismans or
 * a remote player's troop that is opened for inspection. OnPush picks the mode from the transition
 * payload and then starts InitializeScreen. For the local player, the screen opens an
 * inventory-management session on the inventory client. For a remote player, it waits for a
 * remote-inspect response before it loads data. Choosing a character from the list replaces the 3D
 * model under the character locator. Swipes turn the camera anchor, and double and long taps play
 * animations. Leaving the screen sends the session end to the server through SendUpdateRequest and
 * SaveOnLeave, and queued level-up presentations play after the screen returns from the
 * presentation screen.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using online.client.bootstrap;
using online.common;
using TalviNia.Tags;
using blackcomb.common;
using blackcomb.client.services.inventory;
using blackcomb.common.services.inspect;
using blackcomb.common.services.inventory;
using blackcomb.common.services.hash;
using online.common.services;

/// <summary>
/// The screen registers itself in the ServiceLocator while it is pushed, so other screens can reach
/// it and set flags such as ShouldRebuild, ShouldRefresh and CharacterWasUpdated, which OnReturn
/// then acts on.
/// </summary>
public class InventoryScreen : BlackcombScreen, IServerRequestable, ISellScreen
{
    /// <summary>
    /// Tunable data keyed by int for every character type, loaded by LoadCharactersData; only
    /// filled in local mode.
    /// </summary>
    private Dictionary<int, Lornetro.SimTunableObject> characterTunableObjects;
    private Dictionary<int, Lornetro.SimTunableObject> talismanTunableObjects;

    private List<IItemDataProvider> characterDataProviders;
    /// <summary>
    /// The talisman list. In local mode it comes from InventoryTools; in inspect mode it comes from
    /// the remote player's inventory.
    /// </summary>
    private List<IItemDataProvider> talismanDataProviders;

    private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors (GameStrings.Err_Inventory_Screen_Error_Message);

    public Dictionary<int, Lornetro.SimTunableObject> CharacterTunableObjects { get { return characterTunableObjects; } }
    public Dictionary<int, Lornetro.SimTunableObject> TalismanTunableObjects { get { return talismanTunableObjects; } }
    public List<IItemDataProvider> CharacterDataProviders { get { return characterDataProviders; } }
    public List<IItemDataProvider> TalimanDataProviders { get { return talismanDataProviders; } }

    public bool CharacterWasUpdated { get; set; }
    public bool IsWaitingForResponse { get; private set; }
    public bool WasUpdateSuccess { get; private set; }
    public bool ShouldRefresh { get; set; }
    public bool ShouldRebuild { get; set; }
    public bool LoadingCharacter { get; private set; }

    public PlayerCharacterViewModel CurrentSelectedChar { get; set; }

    [RagTagAttribute("ScrollableLists")]
    private InventoryListManager listsManager;
    public InventoryListManager ListManager { get { return this.listsManager; } }

    [RagTagAttribute("InventoryPanelStates")]
    private InventoryCharacterPanel inventoryCharPanel;
    public InventoryCharacterPanel CharacterPanel { get { return this.inventoryCharPanel; } }

    [RagTagAttribute("CharacterLocator")] 
    private Transform characterLocator;

    [RagTagAttribute("BlackShaderManager")] 
    private BlackShaderManager shaderManager;

    [RagTagAttribute("SecondaryCameraAnchor")]
    private Transform secondaryCameraAnchor;

    [RagTagAttribute("SecondaryCamera")]
    private Camera secondaryCamera;

    [RagTagAttribute("UpgradeVFXSwitch")]
    private GameObject vfxSwitch;

    [RagTagAttribute("ScreenTitleLabel")]
    private UILabel screenTitle;
    private VisualObjectsCreator objectsCreator;
    private PlayerCharacterViewModel currentCharacterModel;

    private AutomatedSavingHandler inventorySavingHandler;

    /// <summary>
    /// Lazily creates a local-player payload, so code that reads Payload never gets null, even when
    /// no payload was passed in.
    /// </summary>
    public InventoryScreenPayload Payload {
        get {
            if (payload == null) {
                payload = new InventoryScreenPayload () {
                    playerType = PlayerType.LocalPlayer
                };
            }
            return payload;
        }
    }
    /// <summary>
    /// Holds every character model this screen has spawned, so ClearLoadedCharacters can destroy
    /// them all. LoadData creates the list, and LoadCharacterModel adds to it.
    /// </summary>
    private List<GameObject> LoadCharacters;
    /// <summary>
    /// Set true while a swipe is in progress, so the first swipe event resets prevTouchPos instead
    /// of measuring from an old touch.
    /// </summary>
    private bool panning;
    /// <summary>
    /// Rotation speed built up from swipe deltas. LateUpdate applies it to the camera anchor and
    /// then decays it toward zero.
    /// </summary>
    private float currentCamRotation;
    private Vector3 prevTouchPos;
    /// <summary>
    /// Set by OnRemoteInspectSuccess; InitializeInspect polls it each frame before it loads data.
    /// </summary>
    private bool inspectManagementComplete;
    [SerializeField] private float rotationScaler = 1;
    private const int failureRetryMax = 3;
    /// <summary>
    /// Automatic retries left before the error popup is shown again. It starts at zero, so the
    /// first failure always shows the popup.
    /// </summary>
    private int currentFailureCount = 0;

    private InventoryScreenPayload payload;
    private GameObject characterModel;
    private Animator characterAnimator;

    public bool isLocalInspect = true;
    private GameLoader gameLoader;

    /// <summary>
    /// Counts double-tap hits on the shown model; it is reset to zero whenever a character update
    /// finishes.
    /// </summary>
    private int characterHP = 0;
    private bool characterAlive = true;

    private Lornetro.ScriptableObjectDatabase scriptableObjectDatabase;

    public Lornetro.ScriptableObjectDatabase ScriptableObjectDatabase
    {
        // Resolves the database singleton on first access and caches it in the field.
        get
        {
            if (scriptableObjectDatabase == null)
            {
                scriptableObjectDatabase = Lornetro.ScriptableObjectDatabase.Instance;
            }
            return scriptableObjectDatabase;
        }
    }
    /// <summary>
    /// True while a level-up overlay is on screen; ProcessLevelUpPresentations waits on it before
    /// it runs the next queued presentation.
    /// </summary>
    private bool isShowingLevelUpPresentation = false;
    /// <summary>
    /// Level-up presentations that wait to be shown, oldest first; OnPlayerLevelUpHandler fills it
    /// and ProcessLevelUpPresentations drains it.
    /// </summary>
    private List<Action> levelupPresentations = new List<Action>();
    /// <summary>
    /// Blocks repeated back presses, from the button or from Update, until the next OnPush.
    /// </summary>
    private bool onBackCalled;

    private void Awake()
    {
        // Cached here because OnPush calls Initialize on it in local mode.
        inventorySavingHandler = AutomatedSavingHandler.Instance;
    }

    public override void OnPush()
    {
        base.OnPush();

        // The map controller is hidden while this screen is open, but only when one is registered.
        MapController mapController = null;
        if (ServiceLocator.IsRegistered<MapController>())
        {
            mapController = ServiceLocator.Get<MapController>();
            mapController.gameObject.SetActive(false);
        }

        ServiceLocator.Register(this);

        LoadingCharacter = false;
        // Character list selections go to OnCharacterSelected; the listener is removed again in
        // OnPop.
        listsManager.AddCharacterSelectionListener(OnCharacterSelected);

        var screenPayload = ScreenTransitioner.Instance.GetScreenModelPayload() as InventoryScreenPayload;
        // A payload from the transitioner wins; otherwise any payload already set on this screen
        // is kept.
        payload = screenPayload ?? this.payload;
        // Inspect mode is remote only when a payload exists and names a player type other than the
        // local player.
        this.isLocalInspect = payload == null || payload.playerType == PlayerType.LocalPlayer;

        AppState.ChangeAppState (GameStrings.APP_STATE_INVENTORY);

        // Screen setup runs as a coroutine, so the code below runs before the data and title are
        // ready.
        StartCoroutine (InitializeScreen ());

        if (isLocalInspect) {
            var inventoryClient = BlackcombOnlineManager.Instance.Client.InventoryClient;

            // Only the local player's level-ups are queued, and the queued items play later
            // through ProcessLevelUpSequences.
            inventoryClient.OnPlayerLevelUp += OnPlayerLevelUpHandler;
            inventorySavingHandler.Initialize (this);
            // Opens the management session that SendUpdateRequest later ends with
            // EndInventoryManagement.
            inventoryClient.BeginInventoryManagement ();

            /* Open the Coin/Gem overlay if it isn't already opened */
            if (ScreenManager.Instance.GetScreenOverlay (GameStrings.OVERLAY_TITLE_CURRENCYOVERLAY) == null)
                ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen> (null);
        } else {
            /* Close the overlay if it is open since we are in TROOP INSPECT mode */
            if(ScreenManager.Instance.GetScreenOverlay(GameStrings.OVERLAY_TITLE_CURRENCYOVERLAY) != null)
                ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen> (null);
        }

        CurrencyOverlayScreen.UpdateSocialDisplay (refreshSocialData: false);

        // The loading overlay is hidden here only when a character is already selected; otherwise
        // LoadCharacterModel hides it once the model has been built.
        if (ScreenManager.Instance.GetScreenOverlay (GameStrings.OVERLAY_TITLE_LOADINGSCREEN) != null &&
            CurrentSelectedChar != null) {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen> (null);
        }

        // The panel refresh runs one frame later, after the coroutines and listeners started above
        // have had a frame to run.
        StartCoroutine (RefreshInventoryPanel ());

        // Re-arms the back button for this visit.
        onBackCalled = false;
    }

    private IEnumerator RefreshInventoryPanel ()
    {
        yield return null;

        inventoryCharPanel.Refresh ();
    }

    public IEnumerator InitializeScreen ()
    {
        /* Get the GameLoader now since all the data should be loaded by now */
        gameLoader = ServiceLocator.Get<GameLoader> ();

        // The model creator is reused across rebuilds; it is created only on the first
        // initialization.
        if (objectsCreator == null)
            objectsCreator = new VisualObjectsCreator();

        if (isLocalInspect) {
            screenTitle.text = TalviNia.LocManager.Instance.GetLocString (GameStrings.SCRN_TITLE_INVENTORY);

            LoadCharactersData ();
            yield return StartCoroutine (LoadData ());
        } else {
            // The inspected player's title uses the username in upper case, or the raw id when
            // there is no username.
            string troopName = (payload.userInfo.username == null) ? payload.userInfo.id : payload.userInfo.username.ToUpper ();
            screenTitle.text = TalviNia.LocManager.Instance.GetSubstitutedLocString (GameStrings.SCRN_TITLE_TROOPINSPECTOR, new [] {
                GameStrings.SCRN_TITLE_TOKEN_TROOPNAME
            }, new object[] { troopName });

            // Inspect mode must wait for the remote data before LoadData, because
            // LoadTalismansData reads the remote player by userId.
            yield return StartCoroutine (InitializeInspect ());
        }

        // Restores the panel tab named in the payload. NONE, COSTUMES and any other value leave
        // the panel in its current state.
        if (this.payload != null) {
            switch (this.payload.screenState) {
            case InventoryCharacterPanel.State.SKILLS:
                this.inventoryCharPanel.SetSkillsState ();
                break;
            case InventoryCharacterPanel.State.STATS:
                this.inventoryCharPanel.SetStatsState ();
                break;
            case InventoryCharacterPanel.State.TALISMAN:
                this.inventoryCharPanel.SetTalismanState ();
                break;
            case InventoryCharacterPanel.State.NONE:
            case InventoryCharacterPanel.State.COSTUMES:
            default:
                break;
            }
        }

        // Waits one more frame so the list and panel settle before OnInitialized runs.
        yield return null;

        OnInitialized ();
    }

    public IEnumerator InitializeInspect ()
    {
        this.inspectManagementComplete = false;

        // The request's handlers set inspectManagementComplete; on failure the flag stays false,
        // so this loop keeps waiting until a retry succeeds.
        RequestRemoteInspect ();

        while (!inspectManagementComplete)
            yield return null;

        yield return StartCoroutine (LoadData ());
    }

    private IEnumerator LoadData ()
    {
        // A short pause before the lists are built.
        yield return new WaitForSeconds (0.1f);

        LoadTalismansData ();
        // Shows the character list with a data refresh and initial setup; no model is spawned
        // until a character is selected.
        DisplayList (InventoryItemsScrollableList.ListElementType.CHARACTER, true, true);
        ClearLoadedCharacters ();
        // After old models are destroyed, a fresh list is made for LoadCharacterModel to add to.
        LoadCharacters = new List<GameObject> ();
    }

    private void RequestRemoteInspect ()
    {
        BlackcombOnlineManager.Instance.Client.RemoteInspectClient
            .RequestRemoteInspect (payload.userId)
            .WithSuccessHandler(OnRemoteInspectSuccess)
            .WithFailureHandler(OnRemoteInspectFailure)
            .Execute();
    }

    public void OnRemoteInspectSuccess(BlackcombRemoteInspectResponse resp)
    {
        // Any successful response ends the wait in InitializeInspect, including the no-instances
        // result handled below.
        inspectManagementComplete = true;

        if (resp.result == BlackcombRemoteInspectResponse.Result.FAILURE_REMOTE_INSPECT_NO_INSTANCES_FOUND)
        {
            // When the player has no instances, a popup offers a retry that sends the same request
            // again.
            ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(
                GameStrings.SCRN_TITLE_ERROR_POPUP,
                GameStrings.SCRN_TEXT_ERROR_POPUP_SUGGEST_RETRY,
                this.RequestRemoteInspect);
        }
    }

    /// <summary>
    /// Retries happen silently while the counter is above zero; otherwise the popup is shown. For
    /// example, starting from 0: the first failure shows the popup and sets the counter to 2. If
    /// the user's retry fails, an automatic retry runs and the counter drops to 1. The next failure
    /// retries and drops it to 0. The failure after that shows the popup again.
    /// </summary>
    private bool OnRemoteInspectFailure(IRequestInfo failedRequest, int reason, string description = null)
    {
        if (currentFailureCount > 0)
        {
            RequestRemoteInspect();
            currentFailureCount--;
        }
        else
        {
            // Blocking screens are popped only when they are on top, so the error popup is not
            // hidden behind them.
            if (ScreenManager.Instance.GetTopScreen() is NetworkDelayBlockingScreen)
            {
                ScreenManager.Instance.PopScreen<NetworkDelayBlockingScreen>();
            }
            if (ScreenManager.Instance.GetTopScreen() is BlockingScreen)
            {
                ScreenManager.Instance.PopScreen<BlockingScreen> ();
            }

            currentFailureCount = failureRetryMax - 1;

            ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(
                _dErr.GetString(DisplayedErrorCodes.DEC.INSC0),
                GameStrings.SCRN_TITLE_ERROR_POPUP,
                GameStrings.SCRN_TEXT_ERROR_POPUP_SUGGEST_RETRY, 
                RequestRemoteInspect);
        }
        return false;
    }

    /// <summary>
    /// Counts talismans whose slot id equals the unassigned talisman slot. It reads the list loaded
    /// by LoadTalismansData, so it reflects the last load and not live data.
    /// </summary>
    public int UnassignedTalismanCount()
    {
        int count = 0;
        for (int i = 0; i < TalimanDataProviders.Count; i++)
        {
            if (TalimanDataProviders[i].ItemSlot_Id != (long)ItemSlot.Ids.Talisman_Unassigned)
                continue;
            count += 1;
        }
        return count;
    }

    private void LoadCharactersData()
    {
        characterTunableObjects = GameLoader.DataManager.GetAllTunableObjectsOfType(Lornetro.SimDataTypes.Characters);
        // Copies the character providers into a new list owned by this screen.
        characterDataProviders = new List<IItemDataProvider>(InventoryTools.GetAllCharactersWithOverFlow2());
    }

    private void LoadTalismansData()
    {
        talismanTunableObjects = GameLoader.DataManager.GetAllTunableObjectsOfType(Lornetro.SimDataTypes.Talisman);
        if (isLocalInspect)
        {
            // Local mode reads the talismans from InventoryTools; inspect mode converts the remote
            // player's talismans into item providers.
            talismanDataProviders = InventoryTools.GetAllTalisman2();
        }
        else
        {
            talismanDataProviders = BlackcombOnlineManager.Instance.Client.RemoteInspectClient
                .GetRemotePlayerWithId(payload.userId).inventoryTalismans.ToList<IItemDataProvider>();
        }
    }

    public void DisplayList(InventoryItemsScrollableList.ListElementType listType, bool refreshData = false, bool initialSetup = false)
    {
        listsManager.DisplayList(listType, refreshData, initialSetup);
    }

    /// <summary>
    /// Reloads the data behind the list shown right now, but only for the character and talisman
    /// lists; any other list type only redraws from the data it already holds.
    /// </summary>
    public void ReloadCurrentList(bool keepListOffset = true)
    {
        if (ListManager.CurrentListType == InventoryItemsScrollableList.ListElementType.CHARACTER)
        {
            LoadCharactersData();
        }
        else if (ListManager.CurrentListType == InventoryItemsScrollableList.ListElementType.TALISMAN)
        {
            LoadTalismansData();
        }

        listsManager.ReloadCurrentList(keepListOffset);
    }

    public void ReloadData()
    {
        // Only sets a flag; OnReturn does the rebuild the next time this screen returns to the
        // top.
        ShouldRebuild = true;
    }

    public void DeselectItemsFromList(InventoryItemsScrollableList.ListElementType listType)
    {
        listsManager.DeselectItemsFromList(listType);
    }

    /// <summary>
    /// Builds and shows the model for one character. LoadingCharacter stays true until the end, so
    /// OnCharacterUpdated calls made meanwhile wait rather than build a second model at the same
    /// time.
    /// </summary>
    private IEnumerator LoadCharacterModel(PlayerCharacterViewModel cModel)
    {
        LoadingCharacter = true;

        gameLoader.RequestCharacterScriptableObjectForUI (cModel);

        // Waits one frame after requesting the scriptable object, before the model is created.
        yield return null;

        ClearLoadedCharacters ();

        characterModel = objectsCreator.CreateModel(cModel.Model);

        // Tracked in LoadCharacters so the next clear or OnPop destroys it.
        LoadCharacters.Add(characterModel);

        // Costumes are built only for allies: from the item instance in local mode, and from the
        // item definition and inspected user id in inspect mode.
        if (cModel.AgentType == Lornetro.SimAgentTypes.Ally)
        {
            var combiner = characterModel.GetComponent<BlackcombCharacterCombiner>();
            if (isLocalInspect)
            {
                CharacterCostumeBuilder.BuildCostume (combiner, cModel.ItemInstanceId);
            }
            else
            {
                CharacterCostumeBuilder.BuildCostume(combiner, cModel.ItemDataProvider.ItemDef_Id, payload.userId);
            }
        }

        // Each new model starts with the camera at its default angle.
        ResetCamera ();

        var transform = characterModel.transform;
        // Keeps the model's local rotation across the reparenting, then snaps the model to the
        // locator origin on the Visual layer.
        var preservedScale = transform.localRotation;
        transform.parent = characterLocator;
        transform.gameObject.layer = LayerMask.NameToLayer(Lornetro.SimLayers.Visual);
        transform.localPosition = Vector3.zero;
        transform.localRotation = preservedScale;

        characterAnimator = characterModel.GetComponent<Animator>();
        // Makes the animator run even when its renderers are not visible.
        characterAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        if (shaderManager != null)
        {
            // The shader manager, when present, is re-initialized and given the materials of both
            // the model and this screen.
            shaderManager.Initialize();
            shaderManager.AddMaterials(characterModel);
            shaderManager.AddMaterials(this.gameObject);
        }

        Lornetro.Extensions.UpdateShaders (characterModel);

        // Hides the loading overlay that OnPush leaves up when no character was selected yet.
        if (ScreenManager.Instance.GetScreenOverlay (GameStrings.OVERLAY_TITLE_LOADINGSCREEN) != null) {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen> (null);
        }

        LoadingCharacter = false;
    }

    /// <summary>
    /// Destroys every tracked model and empties the list. It does nothing when the list is null or
    /// empty.
    /// </summary>
    private void ClearLoadedCharacters()
    {
        if (LoadCharacters != null && LoadCharacters.Count > 0)
        {
            for (int i = 0; i < LoadCharacters.Count; i++)
            {
                Destroy(LoadCharacters[i]);
            }
            LoadCharacters.Clear();
        }
    }

    private IEnumerator OnCharacterUpdated(PlayerCharacterViewModel model)
    {
        // Waits for any model that is still loading, so two loads never overlap.
        while (LoadingCharacter)
            yield return null;

        // only the most recently selected model gets loaded
        if (CurrentSelectedChar == model)
        {
            ClearLoadedCharacters();
            if (characterModel != null)
            {
                Destroy(characterModel);
            }

            // clean up our scriptable objects
            var database = Lornetro.ScriptableObjectDatabase.Instance;
            // Before the new model loads, the previous model's scriptable objects and assets are
            // released and a garbage collection is forced.
            database.ResetUsage();
            database.ClearUnused();
            JalleMex.ResourceLoader.UnloadUnusedAssets();
            System.GC.Collect();

            // Recorded here so OnCharacterSelected ignores a repeat selection of this model, and
            // RefreshView configures the panel with it.
            currentCharacterModel = model;
            inventoryCharPanel.Configure(model);
            StartCoroutine (LoadCharacterModel(model));
        }

        // Resets the double-tap hit state for every call, including skipped ones.
        characterHP = 0;
        characterAlive = true;
    }

    public void OnCharacterSelected(PlayerCharacterViewModel model)
    {
        // The selection is always recorded, and OnCharacterUpdated compares against it to drop
        // stale loads.
        CurrentSelectedChar = model;
        if (model != currentCharacterModel)
            StartCoroutine(OnCharacterUpdated(model));
    }

    public override void OnPop()
    {
        base.OnPop();

        // Undoes the registration and the listener added in OnPush.
        ServiceLocator.Unregister<InventoryScreen>();
        
        listsManager.RemoveCharacterSelectionListener(OnCharacterSelected);

        var inventoryClient = BlackcombOnlineManager.Instance.Client.InventoryClient;
        inventoryClient.OnPlayerLevelUp -= OnPlayerLevelUpHandler;

        ClearLoadedCharacters();

        // Leaves the panel on the stats tab, the state InitializeScreen expects for payloads that
        // name no tab.
        inventoryCharPanel.SetStatsState();

        NotificationService.Instance.MarkAllItemsFromTagAsNotNew(Lornetro.SimAchievementTags.TagAll);

        // In inspect mode, if the player's profile decorator hash in the friends cache differs
        // from the one in the payload, the payload's decorator is applied again with the cached
        // entry. Both values are hashed with seed 0 before they are compared.
        if (!isLocalInspect)
        {
            if (Payload.profileDecorator == null)
                return;

            UserInfo entry = null;
            BlackcombSocialFriendsManager.Instance.trooperUserIdtoUserInfo.TryGetValue(Payload.userId, out entry);
            if (entry == null)
                return;

            if (BlackcombXxHashEx.Hash(entry.meta[Lornetro.SimMeta.ProfileDecoratorHash], 0ul) != BlackcombXxHashEx.Hash(Payload.userInfo.meta[Lornetro.SimMeta.ProfileDecoratorHash], 0ul))
            {
                Payload.profileDecorator.Decorate(entry);
            }
        }
    }
  
    /// <summary>
    /// Ends the management session on the server. A call made while another is pending is ignored.
    /// WasUpdateSuccess starts true and is set false by either error path. Both paths clear
    /// IsWaitingForResponse, which SaveOnLeave polls.
    /// </summary>
    public void SendUpdateRequest(bool startManagementAfterSuccess = true, bool startManagementAfterFailure = true)
    {
        if (IsWaitingForResponse)
            return;

        IsWaitingForResponse = true;
        WasUpdateSuccess = true;

        // Input stays disabled and the delay screen stays up until one of the handlers below runs.
        ScreenManager.Instance.DisableInput();
        ScreenManager.Instance.PushScreen<NetworkDelayBlockingScreen>();

        var tutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
        BlackcombOnlineManager.Instance.Client.InventoryClient
            .EndInventoryManagement(tutorialManager.GetUnsentCompletedTutorials())
            .WithSuccessHandler(resp => {
                ScreenManager.Instance.PopScreen<NetworkDelayBlockingScreen>();
                ScreenManager.Instance.EnableInput();

                // A response that arrives with a non-OK result is treated as a server error.
                // Unless the tutorial manager handles it, a popup is shown whose only action
                // resets the app.
                if (resp.Result != NetworkDelayBlockingScreen.ERR_OK)
                {
                    GARLETORDebug.LogError(resp.ErrorString);
                    BlackcombOnlineManager.Instance.HandleServerError();
                    bool isTutorialError = ServiceLocator.Get<BlackcombTutorialManager>().TryHandleError(NetworkDelayBlockingScreen.ERR_INTERNAL_SERVER_ERROR);
                    if (!isTutorialError)
                    {
                        ScreenManager.Instance.PushScreen<GenericPopupOne>()
                            .Fill(
                            GameStrings.SCRN_TITLE_INV_UPDATE_FAIL, 
                            GameStrings.SCRN_TEXT_INV_UPDATE_FAIL, 
                            delegate() {
                            Utility.GameFlowHelpers.ResetApp();
                        });
                    }
                    WasUpdateSuccess = false;
                }
                else
                {
                    if (BlackcombOnlineManager.Instance.Client.InventoryClient.DidSendRequestAfterEndManagement)
                        tutorialManager.ClearUnsentCompletedTutorials();

                    // SaveOnLeave passes false, so no new session begins while the screen is being
                    // left.
                    if (startManagementAfterSuccess)
                        BlackcombOnlineManager.Instance.Client.InventoryClient
                            .BeginInventoryManagement();
                }
                IsWaitingForResponse = false;
            })
            .WithFailureHandler((failedRequest, reason, description) =>
            {
                // HTTP 500 and 417 failures also drop the local item instance cache before the
                // error popup.
                bool shouldDeleteCache = failedRequest.HttpStatusCode == 500 ||
                                     failedRequest.HttpStatusCode == 417;

                if (shouldDeleteCache)
                {
                    BlackcombOnlineManager.Instance.DeleteItemInstanceCache();
                }

                ScreenManager.Instance.EnableInput();
                ScreenManager.Instance.PopScreen<NetworkDelayBlockingScreen>();

                bool isTutorialError = ServiceLocator.Get<BlackcombTutorialManager>().TryHandleError(NetworkDelayBlockingScreen.ERR_INTERNAL_SERVER_ERROR);
                if (!isTutorialError)
                {
                    ScreenManager.Instance.PushScreen<GenericPopupOne>()
                        .Fill(
                        GameStrings.SCRN_TITLE_INV_UPDATE_FAIL, 
                        GameStrings.SCRN_TEXT_INV_UPDATE_FAIL, 
                        delegate() {
                        Utility.GameFlowHelpers.ResetApp();
                    });
                }

                IsWaitingForResponse = false;
                WasUpdateSuccess = false;
                return true;
            })
            .Execute();
    }
    public void ListRefresh()
    {
        ListManager.ForceElementRefreshForCurrentList();
    }

    [RagTagButton("Back_Btn")]
    public void OnBackButton()
    {
        if (onBackCalled)
            return;

        onBackCalled = true;
        WaitForServerResponse();
    }

    void WaitForServerResponse()
    {
        // Clears the selection, so a character load still waiting in OnCharacterUpdated does not
        // build a model.
        CurrentSelectedChar = null;

        if (isLocalInspect)
        {
            // Local mode saves first and moves to the home screen only after the save and any
            // server sync have finished.
            StartCoroutine (SaveOnLeave(delegate {
                ScreenTransitioner.Instance.TransitionToMainScreen<HomeScreen>(ScreenTransitioner.Instance.GetScreenModelPayload());
            }));
        }
        else
        {
            // Inspect mode has no session to save. It shows the currency overlay again, which
            // OnPush hid, and restores the earlier screen stack.
            ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen> (null);
            ScreenTransitioner.Instance.HideScreenAndRestoreScreenStack<InventoryScreen> ();
        }
    }

    /// <summary>
    /// Ends the management session behind a loading screen, waits for the response, and then runs
    /// onSaveComplete. The callback runs whether or not the save succeeded; only the server sync
    /// depends on success.
    /// </summary>
    private IEnumerator SaveOnLeave(Action onSaveComplete)
    {
        ScreenManager.Instance.PushScreen<LoadingScreen> ();
        SendUpdateRequest (startManagementAfterSuccess: false);

        while (IsWaitingForResponse)
        {
            yield return null;
        }

        // Clears pending rebuild and refresh flags, so returning to this screen afterwards does
        // not reinitialize it.
        ShouldRebuild = false;
        ShouldRefresh = false;

        ScreenManager.Instance.PopScreen<LoadingScreen> ();

        if (WasUpdateSuccess)
        {
            if (BlackcombOnlineManager.Instance.ShouldDoServerSync ())
            {
                StartCoroutine(BlackcombOnlineManager.Instance.DoServerSync ());
            }

            // Waits for a sync started here or one already in progress.
            while (BlackcombOnlineManager.Instance.ServerSyncInProgress)
            {
                yield return null;
            }
        }

        onSaveComplete ();
    }

    public void OnSellButton()
    {
        ScreenManager.Instance.PushScreen<SellItemsScreen>();
    }

    /// <summary>
    /// Only the local player can sacrifice. All of this screen's coroutines are stopped before the
    /// requirements check, and the save-and-leave flow starts only from its callback.
    /// </summary>
    public void OnSacrificeBtnClick()
    {
        if (!isLocalInspect)
        {
            return;
        }

        StopAllCoroutines ();

        SacrificeManager.Instance.CheckSacrificeRequirements (() =>
        {
            StartCoroutine(SaveOnLeave(delegate {
                CurrentSelectedChar = null;
                ScreenTransitioner.Instance.TransitionToMainScreen<SacrificeScreen>();
            }));
        });
    }

    /// <summary>
    /// A level-up is not shown right away; a presentation is queued for
    /// ProcessLevelUpPresentations. Each one shows the level-up overlay, passes
    /// OnLevelUpPresentationComplete as the callback, and refreshes the stamina display when a
    /// currency overlay is found.
    /// </summary>
    private void OnPlayerLevelUpHandler(long newLevel, long oldLevel)
    {
        Action presentation = () => {
            isShowingLevelUpPresentation = true;

            ScreenManager.Instance.ShowScreenOverlay<GameLevelUpScreen>(GameStrings.TITLE_GAMELEVELUP).
                Setup(newLevel, oldLevel, OnLevelUpPresentationComplete);

            CurrencyOverlayScreen currencyOverlay = ScreenManager.Instance.GetComponentInChildren<CurrencyOverlayScreen>();
            if (currencyOverlay != null)
            {
                currencyOverlay.UpdateStaminaDisplay();
            }
        };
        levelupPresentations.Add(presentation);
    }

    private void OnLevelUpPresentationComplete()
    {
        isShowingLevelUpPresentation = false;
    }

    public void OnCharacterUpgrade()
    {
        ResetCamera ();
        PlayUpgradeVFX();
        RefreshView();
    }

    /// <summary>
    /// Puts the camera anchor at the default angle: identity, then 30 degrees the negative way
    /// about the up axis.
    /// </summary>
    private void ResetCamera()
    {
        secondaryCameraAnchor.localRotation = Quaternion.identity;
        secondaryCameraAnchor.Rotate(Vector3.up, -30);
    }

    public void OnCharacterEvolve()
    {
        RefreshView();
    }

    private void RefreshView()
    {
        listsManager.ForceElementRefreshForCurrentList();
        inventoryCharPanel.Configure(currentCharacterModel);
    }

    private void PlayUpgradeVFX()
    {
        StartCoroutine(VFXCoroutine());
    }

    /// <summary>
    /// Turns on the upgrade VFX object and the power-up trigger for one second. It uses the
    /// animator of the model loaded last.
    /// </summary>
    private IEnumerator VFXCoroutine()
    {
        vfxSwitch.SafeSetActive(true);
        characterAnimator.SetTrigger(GameStrings.ANM_POWER_UP);

        yield return new WaitForSeconds (1.0f);

        vfxSwitch.SafeSetActive(false);
    }
    
    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);

        // A rebuild returns the panel to the stats tab, clears the selection and runs the whole
        // initialization again.
        if (ShouldRebuild)
        {
            ShouldRebuild = false;
            if (inventoryCharPanel.CurrentState != InventoryCharacterPanel.State.STATS)
            {
                inventoryCharPanel.SetStatsState();
                inventoryCharPanel.UpdateTalismanNotification();
            }
            CurrentSelectedChar = null;
            StartCoroutine(InitializeScreen());
        }
        if (ShouldRefresh)
        {
            ShouldRefresh = false;
            ListRefresh();
        }
        // Upgrades are acted on only when returning from the power-up screen, and the flag is
        // reset there.
        if (fromScreen.GetType() == typeof(PowerUpScreen) && CharacterWasUpdated)
        {
            CharacterWasUpdated = false;
            OnCharacterUpgrade();
        }
        // Returning from the presentation screen refreshes the view and plays any queued level-up
        // presentations.
        if (fromScreen.GetType() == typeof(CharacterPresentationScreen) && CharacterWasUpdated)
        {
            OnCharacterEvolve();

            ProcessLevelUpSequences();
        }
        inventoryCharPanel.OnReturn(fromScreen);
        // Returns from blocking or loading screens are skipped; any other return restarts the
        // management session if it is not open.
        if (fromScreen.GetType() != typeof (BlockingScreen) &&
            fromScreen.GetType () != typeof (LoadingScreen) &&
            fromScreen.GetType () != typeof (NetworkDelayBlockingScreen) &&
            fromScreen.GetType () != typeof (BentoLoadingScreen)) {
            var inventoryClient = BlackcombOnlineManager.Instance.Client.InventoryClient;
            if (!inventoryClient.IsBeginCalled ())
                inventoryClient.BeginInventoryManagement ();
        }

        CurrencyOverlayScreen.UpdateSocialDisplay (true, isLocalInspect);
    }

    /// <summary>
    /// Touch listeners are active only while this component is enabled.
    /// </summary>
    private void OnEnable()
    {
        AddListeners();
    }

    private void OnDisable()
    {
        RemoveListeners();
    }

    private void AddListeners()
    {
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_SwipeEnd += OnSwipeEnd;
        EasyTouch.On_DoubleTap += OnDoubleTap;
        EasyTouch.On_LongTapEnd += OnLongTapEnd;
    }

    private void RemoveListeners()
    {
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_SwipeEnd -= OnSwipeEnd;
        EasyTouch.On_DoubleTap -= OnDoubleTap;
        EasyTouch.On_LongTapEnd -= OnLongTapEnd;
    }

    /// <summary>
    /// Swipes that start on a button are ignored. The first event of a swipe measures from its own
    /// position, so its delta is 0; later events add the horizontal move in pixels to the rotation
    /// speed.
    /// </summary>
    private void OnSwipe(Gesture gesture)
    {
        if (gesture.pickObject != null && gesture.pickObject.GetComponent<UIButton>() != null)
        {
            return;
        }
        if (!panning)
        {
            prevTouchPos = gesture.position;
        }
        RotateCharacter(gesture.position.x - prevTouchPos.x);
        prevTouchPos = gesture.position;
        panning = true;
    }

    private void OnSwipeEnd(Gesture gesture)
    {
        panning = false;
    }

    /// <summary>
    /// Double taps play hit reactions that add 1, 2 or 3 to characterHP, chosen at random with
    /// about 35%, 35% and 30% odds. Once characterHP is above 5, the next tap plays the death
    /// animation once. For example, hits of 3 and 3 make 6, and the third tap kills the model;
    /// later taps do nothing until the next character update.
    /// </summary>
    private void OnDoubleTap(Gesture gesture)
    {
        var animator = gameObject.GetComponentInChildren<CharacterAnimator>();
        if (animator != null)
        {
            var rand = UnityEngine.Random.Range(0f, 1f);
            if (characterHP > 5)
            {
                if (characterAlive)
                {
                    animator.Die(Lornetro.SimAgentTypes.Ally);
                    characterAlive = false;
                }
            }
            else if (rand < 0.35f)
            {
                characterAnimator.SetInteger(GameStrings.HIT_TYPE, 0);
                characterAnimator.SetTrigger(GameStrings.HIT);
                characterHP++;
            }
            else if (rand < .7f)
            {
                characterAnimator.SetInteger(GameStrings.HIT_TYPE, 1);
                characterAnimator.SetTrigger(GameStrings.HIT);
                characterHP += 2;
            }
            else
            {
                characterAnimator.SetInteger(GameStrings.HIT_TYPE, 4);
                characterAnimator.SetTrigger(GameStrings.HIT);
                characterHP += 3;
            }
        }
    }

    /// <summary>
    /// A long tap plays the first buff ability animation when a character animator is found.
    /// </summary>
    private void OnLongTapEnd(Gesture gesture)
    {
        var animator = gameObject.GetComponentInChildren<CharacterAnimator>();
        if (animator != null)
            animator.PlayAbilityAnimation(CharacterAnimator.AbilityAnimation.Buff_01);
    }

    private void RotateCharacter(float value)
    {
        currentCamRotation += value;
    }

    /// <summary>
    /// Each frame checks for a back-button press, which goes through the same guard as the
    /// on-screen button.
    /// </summary>
    void Update()
    {
        if (CheckBackButtonPress ())
        {
            OnBackButton ();
        }
    }

    /// <summary>
    /// Turns the anchor by deltaTime times speed times rotationScaler degrees, then eases the speed
    /// toward zero. At 60 fps, a speed of 120 with a scale of 1 turns about 2 degrees in one frame.
    /// The lerp keeps about 92% of the speed each frame, so the spin dies out smoothly.
    /// </summary>
    void LateUpdate()
    {
        secondaryCameraAnchor.Rotate(Vector3.up, Time.deltaTime * currentCamRotation * rotationScaler);
        currentCamRotation = Mathf.Lerp(currentCamRotation, 0, 5 * Time.deltaTime);
    }

    /// <summary>
    /// Stops a second runner from starting while the queue is being drained.
    /// </summary>
    bool processingLevelUp = false;

    [ContextMenu("ProcessLevelUp")]
    public void ProcessLevelUpSequences()
    {
        if (!processingLevelUp)
        {
            StartCoroutine(ProcessLevelUpPresentations());
        }
    }

    private IEnumerator ProcessLevelUpPresentations()
    {
        processingLevelUp = true;

        // Runs one presentation at a time. Each is removed after it starts, and the next one waits
        // until OnLevelUpPresentationComplete clears isShowingLevelUpPresentation. Presentations
        // queued during the loop are picked up too.
        while (levelupPresentations.Count > 0)
        {
            Action presentation = levelupPresentations[0];
            presentation();

            levelupPresentations.RemoveAt(0);

            while (isShowingLevelUpPresentation)
            {
                yield return null;
            }
        }

        processingLevelUp = false;
    }

    public InventoryCharacterPanel GetInventoryCharacterPanel()
    {
        return this.inventoryCharPanel;
    }
}
