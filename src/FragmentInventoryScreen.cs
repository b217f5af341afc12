/*
 * Runs a screen that lists fragment items on the left and, for the selected one, shows the item it
 * claims, a right-hand list of possible results and a rotatable character preview. Build reloads
 * fragment models from inventory plus placeholders, sorts them and selects the first, which fills
 * the claim panel and selects its first result; a character result loads its model through
 * coroutines. Claim and convert check quantities, lock input through SetProcessing and send the
 * request through FragmentsManager. On success a timed response state plays, the lists refresh and
 * a loot popup shows the filtered rewards; swipes spin the camera anchor and taps trigger
 * animations.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lornetro;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.versioning;
using online.common.services;
using online.common.services.itemtx;
using PathologicalGames;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;
using JalleMex;

public class FragmentInventoryScreen : BlackcombScreen
{
    /// <summary>
    /// Pool and prefab names matching the literal strings passed to LoadList and to the tooltip
    /// spawn.
    /// </summary>
    public const string FragmentInventoryPool = "FragmentInventoryPool";
    public const string FragmentListPrefabName = "FragmentListElement";
    public const string FragmentListFillerPrefabName = "FillerFragmentListElement";
    public const string FragmentClaimListPrefabName = "FragmentClaimListElement";
    public const string FragmentClaimListFillerPrefabName = "FillerListElement";

    /// <summary>
    /// State names set on the claim or convert presentation object: Request while the server call
    /// is pending, Response during the delay after a successful result.
    /// </summary>
    public const string FragmentPresentationStateRequest = "ServerRequest";
    public const string FragmentPresentationStateResponse = "ServerResponse";

    /// <summary>
    /// Seconds the response state is shown before results appear; each value is wrapped once in a
    /// cached WaitForSeconds the first time a result is presented.
    /// </summary>
    [SerializeField] private float claimResultsDelay;
    [SerializeField] private float convertResultsDelay;

    /// <summary>
    /// Star objects switched on and off by SetStars; star i is active when i is below the star
    /// level.
    /// </summary>
    [SerializeField] private GameObject[] stars;

    // List on the left to show the the fragment stones
    [RagTag("FragmentItemsScrollableList")] public FragmentItemsScrollableList fragmentsScrollableList;

    // List on the right to show results of claims
    [RagTag("ClaimResultsScrollableList")] public FragmentClaimScrollableList claimResultsScrollableList;

    /// <summary>
    /// Shows the selected fragment itself, while claimItemView shows the item that fragment claims.
    /// </summary>
    [RagTag("ClaimFragmentItemView")] public ItemView claimFragmentItemView;

    [RagTag("ClaimItemView")] private ItemView claimItemView;
    [RagTag("ClaimItemName_Label")] private UILabel claimItemNameLabel;
    [RagTag("ClaimItemValues_Label")] private UILabel claimItemValuesLabel;
    [RagTag("ClaimItemDesc_Label")] private UILabel claimItemDescLabel;

    [RagTag("ButtonsGroup")] private UIGrid buttonsGroup;
    [RagTag("Claim_Btn")] private UIButton claimButton;
    [RagTag("ClaimButtonCurrency_Sprite")] private UISprite claimButtonCurrencySprite;
    [RagTag("ClaimButtonValue_Label")] private UILabel claimButtonValuesLabel;
    [RagTag("ClaimButtonValueGroup")] private GameObject claimButtonValueGroup;
    [RagTag("ClaimButtonLayout")] private UITable claimButtonLayout;
    [RagTag("Convert_Btn")] private UIButton convertButton;
    /// <summary>
    /// Particle effect played when a claim passes both the quantity check and the funds check.
    /// </summary>
    [RagTag("VFX_Btn_Press")] private UIParticlesWidget claimBtnVfx;

    [RagTag("Back_Btn")] private UIButton backButton;

    /// <summary>
    /// Press-and-hold button whose hold and release handlers are set in OnPush to open and close
    /// the sources tooltip.
    /// </summary>
    [RagTag("Info_Btn")] private PressAndHoldButton infoButton;

    // MODEL DISPLAY
    [RagTag("ModelDisplayStars")] protected UIGrid starsGrid;
    [RagTag("ModelDisplayNameNotification")] private GameObject modelDisplayNameNotification;
    [RagTag("ModelDisplayName_Label")] private UILabel modelDisplayNameLabel;

    [RagTag("CharacterLocator")] private Transform characterLocator;
    [RagTag("BlackShaderManager")] private BlackShaderManager shaderManager;

    [RagTag("SecondaryCameraAnchor")] private Transform secondaryCameraAnchor;
    [RagTag("SecondaryCamera")] private Camera secondaryCamera;
    /// <summary>
    /// Switched on for one second by VFXCoroutine.
    /// </summary>
    [RagTag("UpgradeVFXSwitch")] private GameObject vfxSwitch;

    /// <summary>
    /// Active only during a claim or convert request and its result delay; hidden again on failure.
    /// </summary>
    [RagTag("ClaimPresentation")] private GameObject claimPresentationObject;
    [RagTag("ConvertPresentation")] private GameObject convertPresentationObject;

    // ROTATION PARAMS
    private bool panning;
    /// <summary>
    /// panning, prevTouchPos and currentCamRotation carry swipe state between the gesture callbacks
    /// and LateUpdate. currentCamRotation is a turning speed that LateUpdate applies and then lets
    /// decay.
    /// </summary>
    private float currentCamRotation;
    private Vector3 prevTouchPos;
    /// <summary>
    /// Multiplies the turning speed applied to the camera anchor each frame.
    /// </summary>
    [SerializeField] private float rotationScaler = 1f;

    private VisualObjectsCreator objectsCreator;
    /// <summary>
    /// Models created by LoadCharacterModel. ClearLoadedCharacters destroys every one of them, so
    /// only the current preview stays alive.
    /// </summary>
    private List<GameObject> loadedCharacters = new List<GameObject>();
    private GameObject currentLoadedModel;
    private Animator characterAnimator;
    /// <summary>
    /// Reset whenever the preview changes and raised by 1, 2 or 3 per double-tap, depending on the
    /// attack chosen.
    /// </summary>
    private int characterHP;
    private UserInfo userInfo;
    private GameLoader gameLoader;

    /// <summary>
    /// With this many claim results or fewer, the right list is centered and does not scroll; with
    /// more, it scrolls.
    /// </summary>
    private const int centerClaimContentsMaxElements = 4;
    /// <summary>
    /// Reused for popup and tooltip text; its Length is set to 0 before each use.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();
    private List<FragmentListElement.FragmentListElementModel> fragmentListElementModels =
        new List<FragmentListElement.FragmentListElementModel>();
    private List<ItemViewModel> claimResultsItemViewModels = new List<ItemViewModel>();
    private List<FragmentClaimListElement.FragmentClaimListElementModel> fragmentClaimListElementModels =
        new List<FragmentClaimListElement.FragmentClaimListElementModel>();
    private Tooltip infoToolTip;

    /// <summary>
    /// Comparers tried in order by FragmentListSortFunc. SortFragmentListData clears and refills
    /// this list before each sort, so comparers added elsewhere do not carry over.
    /// </summary>
    public List<System.Func<FragmentViewModel, FragmentViewModel, int>>
        fragmentSortFuncs = new List<System.Func<FragmentViewModel, FragmentViewModel, int>>();

    /// <summary>
    /// Comparers tried in order by ClaimResultsSortFunc; SortClaimResultsData clears and refills
    /// them before each sort.
    /// </summary>
    public List<System.Func<ItemViewModel, ItemViewModel, int>> claimResultsSortFuncs =
        new List<System.Func<ItemViewModel, ItemViewModel, int>>();


    private WaitForSeconds waitClaimResults;
    private WaitForSeconds waitConvertResults;

    /// <summary>
    /// Promotional ids fetched in SortFragmentListData and read by PromotionalFragmentSort during
    /// that sort.
    /// </summary>
    private List<long> promotionalFragmentIds = new List<long>();

    // STATES
    private const string ButtonStateAvailable = "Available";
    /// <summary>
    /// StateCollection state names that SetActionButtonEnabled applies to the claim and convert
    /// buttons.
    /// </summary>
    private const string ButtonStateUnavailable = "Unavailable";

    #region INFO MEMBERS

    /// <summary>
    /// Model for the fragment whose item def id is 150000000, set while the list data is built and
    /// shown as the conversion target in the convert popup.
    /// </summary>
    public FragmentViewModel DefaultFragmentModel { get; private set; }
    public FragmentViewModel SelectedFragmentModel { get; private set; }
    public ItemViewModel SelectedClaimItemModel { get; private set; }

    /// <summary>
    /// View model of the item the selected fragment claims, set in PopulateFragmentClaimInfo.
    /// </summary>
    public ItemViewModel SelectedFragmentResultItem { get; private set; }
    public CharacterViewModel SelectedCharacter { get; private set; }

    /// <summary>
    /// True while LoadCharacterModel runs; UpdateVisibleItemModel waits on it so two loads never
    /// overlap.
    /// </summary>
    public bool IsLoadingCharacter { get; private set; }
    /// <summary>
    /// OnReturn clears both flags before deciding, so values set from outside before a return have
    /// no effect there.
    /// </summary>
    public bool ShouldRefresh { get; set; }
    public bool ShouldRebuild { get; set; }

    /// <summary>
    /// Set by SetProcessing while a claim or convert request is in flight; the back, claim and
    /// convert handlers do nothing while it is true.
    /// </summary>
    public bool IsProcessingAction { get; private set; }

    #endregion

    #region MONOBEHAVIOUR

    /// <summary>
    /// Subscribes to list selection and touch gestures while enabled. OnDisable removes the same
    /// handlers, so a disabled screen receives no gestures.
    /// </summary>
    void OnEnable()
    {
        fragmentsScrollableList.OnItemSelected += OnFragmentSelected;
        claimResultsScrollableList.OnItemSelected += OnClaimItemSelected;

        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_SwipeEnd += OnSwipeEnd;
        EasyTouch.On_DoubleTap += OnDoubleTap;
        EasyTouch.On_LongTapEnd += OnLongTapEnd;
    }

    void OnDisable()
    {
        fragmentsScrollableList.OnItemSelected -= OnFragmentSelected;
        claimResultsScrollableList.OnItemSelected -= OnClaimItemSelected;

        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_SwipeEnd -= OnSwipeEnd;
        EasyTouch.On_DoubleTap -= OnDoubleTap;
        EasyTouch.On_LongTapEnd -= OnLongTapEnd;
    }

    #endregion

    #region OVERRIDES

    /// <summary>
    /// Shows the currency overlay if it is missing or not pushed, hides any loading overlay, clears
    /// old previews, turns every star off and then builds the lists.
    /// </summary>
    public override void OnPush()
    {
        base.OnPush();

        CurrencyOverlayScreen currencyOverlay = ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>();
        if (currencyOverlay == null || currencyOverlay.IsPushed == false)
        {
            ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
        }

        if (ScreenManager.Instance.GetScreenOverlay<LoadingScreen>())
        {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
        }

        ClearLoadedCharacters();
        IsLoadingCharacter = false;

        gameLoader = ServiceLocator.Get<GameLoader>();

        // The objects creator is kept across pushes and created only once.
        if (objectsCreator == null)
        {
            objectsCreator = new VisualObjectsCreator();
        }

        if (infoButton != null)
        {
            infoButton.OnHoldAction = OnInfoButtonHold;
            infoButton.OnReleaseAction = OnInfoButtonRelease;
        }

        SetStars(0);
        Build();
    }

    /// <summary>
    /// Destroys the previews, clears every selection, and marks fragment types, claims and the
    /// non-refreshing content tag as not new when the screen closes.
    /// </summary>
    public override void OnPop()
    {
        base.OnPop();

        ClearLoadedCharacters();

        SelectedFragmentModel = null;
        SelectedClaimItemModel = null;
        SelectedFragmentResultItem = null;
        SelectedCharacter = null;

        Singleton<NotificationService>.Instance.MarkAllFragmentTypesAsNotNew();
        Singleton<NotificationService>.Instance.MarkAllFragmentClaimsAsNotNew();
        Singleton<NotificationService>.Instance.MarkAllItemsFromTagAsNotNew(NotificationService.NonRefreshingContentTag);
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
        CurrencyOverlayScreen.UpdateSocialDisplay(false, true);

        // Because both flags are cleared first, only a return from RealMoneyStoreScreen2 causes
        // work, and that work is a full rebuild; returns from other screens do nothing more.
        ShouldRebuild = false;
        ShouldRefresh = false;

        if (fromScreen is RealMoneyStoreScreen2)
        {
            ShouldRefresh = false;
            ShouldRebuild = true;
        }

        if (ShouldRebuild)
        {
            ShouldRebuild = false;
            Build();
        }
        else if (ShouldRefresh)
        {
            Refresh(true);
        }
    }

    #endregion

    #region BUTTON EVENTS

    [RagTagButton("Back_Btn")]
    public void OnBackButton()
    {
        if (IsProcessingAction == false)
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<GachaScreen>();
        }
    }

    [RagTagButton("Claim_Btn")]
    public void OnClaimButton()
    {
        // Requires a selected fragment that has an item instance, and no request in flight.
        if (IsProcessingAction || SelectedFragmentModel == null || SelectedFragmentModel.ItemDTO == null)
        {
            return;
        }

        int currentQuantity = SelectedFragmentModel.CurrentQuantity;
        int requiredQuantity = SelectedFragmentModel.RequiredQuantity;
        // With too few fragments, for example 7 held out of 10 required, a popup shows the
        // shortage message followed by the fragment's sources, or a newline when no sources are
        // returned.
        bool enoughFragments = currentQuantity >= requiredQuantity;
        if (!enoughFragments)
        {
            stringBuilder.Length = 0;
            stringBuilder.Append(LocManager.Instance.GetLocString("STR_COMMON_FRAGMENT_INSUFFICIENT_QUANTITY"))
                .Append("\n\n");
            string fragmentSources = Singleton<FragmentsManager>.Instance.GetFragmentSources(SelectedFragmentModel.SimDefinition);
            stringBuilder.Append(fragmentSources ?? "\n");
            ScreenManager.Instance.PushScreen<GenericPopupThree>().FillTemp(LocManager.Instance.GetLocString("STR_COMMON_INSUFFICIENT"), stringBuilder.ToString(), false, LocManager.Instance.GetLocString("STR_COMMON_OK"), null);
            return;
        }

        long claimCost = SelectedFragmentModel.ClaimCost;
        // Stops when FragmentsManager reports that funds for the claim cost are insufficient.
        if (!Singleton<FragmentsManager>.Instance.ValidateSufficientClaimFunds(claimCost))
        {
            return;
        }

        if (claimBtnVfx != null)
        {
            claimBtnVfx.Play();
        }
        // Claims with exactly the required quantity, not with every held fragment.
        StartFragmentClaim(SelectedFragmentModel, requiredQuantity, claimCost);
    }

    [RagTagButton("Convert_Btn")]
    public void OnConvertButton()
    {
        if (IsProcessingAction || SelectedFragmentModel == null || SelectedFragmentModel.ItemDTO == null)
        {
            return;
        }

        // Every held fragment is offered for conversion; if the computed result is below 1, the
        // method stops without a popup.
        int convertValue = SelectedFragmentModel.CurrentQuantity;
        if (convertValue <= 0)
        {
            return;
        }

        int convertQuantity = FragmentsHelper.CalculateConversionQuantity(SelectedFragmentModel.SimDefinition, convertValue);
        if (convertQuantity < 1)
        {
            return;
        }

        // The popup shows the selected fragment and its count against DefaultFragmentModel and the
        // converted quantity. The lambda captures convertValue and convertQuantity as computed
        // now, but reads SelectedFragmentModel at the moment of confirming.
        ScreenManager.Instance.PushScreen<FragmentActionConfirmationPopup>().Fill("STR_MENU_CONVERT_VERB", LocManager.Instance.GetLocString("STR_MENU_CONVERT_VERB"), LocManager.Instance.GetLocString("STR_MENU_CONVERT_FRAGMENT_CONFIM_DESC"), SelectedFragmentModel, SelectedFragmentModel.CurrentQuantity, DefaultFragmentModel, convertQuantity, () => StartFragmentConvert(SelectedFragmentModel, convertValue, convertQuantity));
    }

    /// <summary>
    /// Builds the tooltip text from the selected fragment's sources, spawns the tooltip from the
    /// pool under the info button the first time, and reuses it on later holds.
    /// </summary>
    private void OnInfoButtonHold(int x, int y)
    {
        stringBuilder.Length = 0;
        // Concatenate string and Open Info Popup
        string fragmentSources = Singleton<FragmentsManager>.Instance.GetFragmentSources(SelectedFragmentModel.SimDefinition);
        stringBuilder.Append(fragmentSources ?? "\n");
        string description = stringBuilder.ToString();

        if (infoToolTip == null)
        {
            Transform tooltipTransform = PoolManager.Pools["FragmentInventoryPool"].Spawn("ToolTip", infoButton.transform);
            infoToolTip = tooltipTransform.GetComponent<Tooltip>();

            // The tooltip panel is drawn 10 depth levels above this screen's panel; for example, a
            // depth of 5 gives 15.
            int panelLevel = GetComponent<UIPanel>().depth;
            infoToolTip.GetComponent<UIPanel>().depth = panelLevel + 10;
        }

        // Placed at the info button with a bottom pivot, offset vertically by the y coordinate of
        // the hold, 300 wide.
        infoToolTip.Configure(LocManager.Instance.GetLocString("STR_COMMON_DESCRIPTION"), description, NGUIText.Alignment.Center, infoButton.transform.position, UIWidget.Pivot.Bottom, offsetx: 0, offsety: y, width: 300);
    }

    private void OnInfoButtonRelease()
    {
        if (infoToolTip != null && infoToolTip.IsVisible)
        {
            infoToolTip.Close();
        }
    }

    #endregion

    #region BUILDING/REFRESH

    /// <summary>
    /// Clearing the selections makes PopulateFragmentList select the first element again.
    /// </summary>
    public void Build()
    {
        SelectedFragmentModel = null;
        SelectedClaimItemModel = null;
        SelectedCharacter = null;

        CreateFragmentListElementData();
        PopulateFragmentList();
    }

    /// <summary>
    /// With refreshAll, both lists and the buttons are updated; otherwise only the selected
    /// fragment's element and the buttons are updated.
    /// </summary>
    public void Refresh(bool refreshAll)
    {
        if (refreshAll)
        {
            RefreshAllFragmentItems();
        }
        else
        {
            RefreshFragmentItem(SelectedFragmentModel);
        }
        if (SelectedFragmentModel != null)
        {
            RefreshQuantityLabels(SelectedFragmentModel);
        }

        // Check if no more fragments so we need to rebuild
        // since fragments with quantity of 0 are removed from inventory
        List<long> alwaysVisibleFragmentIds = Singleton<FragmentsManager>.Instance.GetAlwaysVisbleFragmentIds();
        List<long> promotionalFragmentIds = Singleton<FragmentsManager>.Instance.GetPromotionalFragmentIds();
        // The first listed fragment that is neither always visible nor promotional and has a
        // quantity of 0 or less triggers a full Build. The loop then stops, because Build replaces
        // the list it was reading.
        for (int i = 0; i < fragmentListElementModels.Count; ++i)
        {
            FragmentViewModel viewModel = fragmentListElementModels[i].FragmentViewModel;
            if (alwaysVisibleFragmentIds.Contains(viewModel.ItemDefId)
                || promotionalFragmentIds.Contains(viewModel.ItemDefId))
            {
                continue;
            }

            if (viewModel.CurrentQuantity <= 0)
            {
                Build();
                return;
            }
        }
    }

    private void RefreshAllFragmentItems()
    {
        fragmentsScrollableList.UpdateElements();
        fragmentsScrollableList.DimensionsChanged = true;

        claimResultsScrollableList.UpdateElements();
        RefreshActionButtonStates();
    }

    /// <summary>
    /// The element is found by the model's item instance id. A null model skips the list update but
    /// still refreshes the buttons.
    /// </summary>
    private void RefreshFragmentItem(FragmentViewModel viewModel)
    {
        if (viewModel != null)
        {
            viewModel = fragmentsScrollableList.UpdateElement(viewModel.ItemInstanceId);
            fragmentsScrollableList.DimensionsChanged = true;
        }

        RefreshActionButtonStates();
    }

    /// <summary>
    /// forceActive makes both buttons available regardless of quantity or funds.
    /// </summary>
    private void RefreshActionButtonStates(bool forceActive = false)
    {
        if (SelectedFragmentModel == null)
        {
            SetActionButtonEnabled(claimButton, false);
            SetActionButtonEnabled(convertButton, false);
            return;
        }

        int currentQuantity = SelectedFragmentModel.CurrentQuantity;
        int requiredQuantity = SelectedFragmentModel.RequiredQuantity;
        long claimCost = SelectedFragmentModel.ClaimCost;
        int convertFragment = SelectedFragmentModel.CurrentQuantity;

        // Claim is available only with enough fragments and enough funds; for example, 10 of 10
        // held with sufficient funds enables it, while 9 of 10 does not.
        bool enoughFragments = currentQuantity >= requiredQuantity;
        bool enoughFunds = Singleton<FragmentsManager>.Instance.ValidateSufficientClaimFunds(claimCost, false);
        bool claimButtonActive = forceActive || (enoughFragments && enoughFunds);

        SetActionButtonEnabled(claimButton, claimButtonActive);

        // Conversion applies only to fragments other than def 150000000 that have a positive
        // convertPercent. For any other fragment the convert button is hidden entirely; for a
        // convertible one it is available when the held quantity converts to at least 1.
        bool isConvertAble = SelectedFragmentModel.SimDefinition.id != 150000000L && SelectedFragmentModel.SimDefinition.convertPercent > 0;
        bool enoughConvert = FragmentsHelper.CalculateConversionQuantity(SelectedFragmentModel.SimDefinition, convertFragment) > 0;
        bool convertButtonActive = forceActive || (isConvertAble && enoughConvert);
        SetActionButtonEnabled(convertButton, convertButtonActive);
        convertButton.gameObject.SetActive(isConvertAble);

        // Repositioning the grid closes the gap left when the convert button is hidden.
        buttonsGroup.Reposition();
    }

    private void SetActionButtonsEnabled(bool enabled)
    {
        SetActionButtonEnabled(claimButton, enabled);
        SetActionButtonEnabled(convertButton, enabled);
    }

    /// <summary>
    /// Enabling only switches the button's StateCollection between Available and Unavailable; the
    /// click handlers repeat their own checks.
    /// </summary>
    private void SetActionButtonEnabled(UIButton button, bool enabled)
    {
        StateCollection buttonState = button.GetComponent<StateCollection>();
        string buttonStateString = enabled ? ButtonStateAvailable : ButtonStateUnavailable;
        buttonState.SetState(buttonStateString, false);
    }

    #endregion

    #region ACTIONS

    /// <summary>
    /// Shows the claim presentation in its request state and sends the claim. Input stays locked
    /// until a success or failure callback calls SetProcessing(false).
    /// </summary>
    private void StartFragmentClaim(FragmentViewModel viewModel, long fromQuantity, long cost)
    {
        SetProcessing(true);

        claimPresentationObject.SetActive(true);
        StateCollection claimStateCollection = claimPresentationObject.GetComponent<StateCollection>();
        claimStateCollection.SetState(FragmentPresentationStateRequest, false);

        Singleton<FragmentsManager>.Instance.ClaimItemFromFragments(viewModel, fromQuantity, cost, HandleFragmentClaimSuccess, HandleRequestFailure);
    }

    /// <summary>
    /// Same flow as a claim, but with the convert presentation and the target quantity.
    /// </summary>
    private void StartFragmentConvert(FragmentViewModel viewModel, long fromQuantity, long toQuantity)
    {
        SetProcessing(true);

        convertPresentationObject.SetActive(true);
        StateCollection claimStateCollection = convertPresentationObject.GetComponent<StateCollection>();
        claimStateCollection.SetState(FragmentPresentationStateRequest, false);

        Singleton<FragmentsManager>.Instance.ConvertFragments(viewModel, fromQuantity, toQuantity, HandleFragmentConvertSuccess, HandleRequestFailure);
    }

    /// <summary>
    /// Input is released as soon as the response arrives, and results are presented only when the
    /// response reports success.
    /// </summary>
    private void HandleFragmentClaimSuccess(BlackcombFragmentClaimResponse response, FragmentViewModel viewModel)
    {
        SetProcessing(false);

        if (response.result == BlackcombFragmentClaimResponse.SUCCESS)
        {
            StartCoroutine(PresentClaimResults(response, viewModel));
        }
    }

    private void HandleFragmentConvertSuccess(BlackcombFragmentConvertResponse response, FragmentViewModel viewModel)
    {
        SetProcessing(false);

        if (response.result == BlackcombFragmentConvertResponse.SUCCESS)
        {
            StartCoroutine(PresentConvertResults(response, viewModel));
        }
    }

    /// <summary>
    /// Any failed claim or convert hides both presentation objects and unlocks the screen.
    /// </summary>
    private void HandleRequestFailure()
    {
        SetProcessing(false);

        claimPresentationObject.SetActive(false);
        convertPresentationObject.SetActive(false);
    }

    /// <summary>
    /// Locks or unlocks the action buttons, the back button and screen input together, and sets the
    /// IsProcessingAction flag that the handlers check.
    /// </summary>
    private void SetProcessing(bool isProcessing)
    {
        SetActionButtonsEnabled(!isProcessing);
        backButton.isEnabled = !isProcessing;

        IsProcessingAction = isProcessing;
        if (isProcessing)
        {
            ScreenManager.Instance.DisableInput();
        }
        else
        {
            ScreenManager.Instance.EnableInput();
        }
    }

    /// <summary>
    /// Locks input again for the presentation and shows the response state for claimResultsDelay
    /// seconds. It then refreshes only the selected fragment, hides the presentation and shows the
    /// rewards filtered to the claimed item's def id.
    /// </summary>
    private IEnumerator PresentClaimResults(BlackcombFragmentClaimResponse resp, FragmentViewModel viewModel)
    {
        ScreenManager.Instance.DisableInput();

        if (waitClaimResults == null)
        {
            waitClaimResults = new WaitForSeconds(claimResultsDelay);
        }

        // Set result state on claim showing hit/no hit visuals
        StateCollection claimStateCollection = claimPresentationObject.GetComponent<StateCollection>();
        claimStateCollection.SetState(FragmentPresentationStateResponse, false);

        yield return waitClaimResults;

        ScreenManager.Instance.EnableInput();

        Refresh(false);

        claimPresentationObject.SetActive(false);
        HandleActionItemOutputResults(resp.rewards, viewModel.SimDefinition.itemDefId);
    }

    /// <summary>
    /// Works like the claim presentation, but refreshes every element and keeps only rewards with
    /// def 150000000, the def that DefaultFragmentModel is taken from.
    /// </summary>
    private IEnumerator PresentConvertResults(BlackcombFragmentConvertResponse resp, FragmentViewModel viewModel)
    {
        ScreenManager.Instance.DisableInput();

        if (waitConvertResults == null)
        {
            waitConvertResults = new WaitForSeconds(convertResultsDelay);
        }

        // Set result state on convert showing hit/no hit visuals
        StateCollection convertStateCollection = convertPresentationObject.GetComponent<StateCollection>();
        convertStateCollection.SetState(FragmentPresentationStateResponse, false);

        yield return waitConvertResults;

        ScreenManager.Instance.EnableInput();

        Refresh(true);

        convertPresentationObject.SetActive(false);
        HandleActionItemOutputResults(resp.rewards, 150000000L);
    }

    private void HandleActionItemOutputResults(ItemTxResponse.TxOutputDTO txOutput, long expectedRewardDef)
    {
        // Updates the currency overlay's values before the rewards are shown.
        CurrencyOverlayScreen currencyOverlay = ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>();
        currencyOverlay.UpdateValues();

        List<LootTableEvaluatorOutput> lootOutput = ItemDisplayHelper.ToLootOutput(txOutput);
        // One filtered output is produced per loot output, holding only the rewards that match
        // expectedRewardDef.
        List<LootTableEvaluatorOutput> filteredAwards = new List<LootTableEvaluatorOutput>(lootOutput.Count);

        //determining what type of currency was claimed.
        //Make sure this item is in the 3000's and has a def that needs to be shown as a currency (potentially falls into another category like soul shards or souls etc.)
        for (int i = 0; i < lootOutput.Count; ++i)
        {
            var filteredOutput = new LootTableEvaluatorOutput();
            // For defs 3000 to 3007, the offset picks the matching currency field; for example,
            // 3002 gives offset 2 and adds Gold. Offsets 1 and 6 add nothing, and any other def
            // skips this step.
            if (expectedRewardDef >= 3000 && expectedRewardDef <= 3007)
            {
                switch (expectedRewardDef - 3000)
                {
                    case 5:
                        filteredOutput.Items.Add(lootOutput[i].APVPTicket);
                        break;
                    case 7:
                        filteredOutput.Items.Add(lootOutput[i].APVPCoin);
                        break;
                    case 2:
                        filteredOutput.Items.Add(lootOutput[i].Gold);
                        break;
                    case 0:
                        filteredOutput.Items.Add(lootOutput[i].Stamina);
                        break;
                    case 4:
                        filteredOutput.Items.Add(lootOutput[i].Social);
                        break;
                    case 3:
                        filteredOutput.Items.Add(lootOutput[i].Premium);
                        break;
                }
            }

            // Individual items are also kept when their ReferenceID equals the expected def,
            // whether or not the def is a currency.
            for (int j = 0; j < lootOutput[i].Items.Count; ++j)
            {
                if (lootOutput[i].Items[j].ReferenceID == expectedRewardDef)
                {
                    filteredOutput.Items.Add(lootOutput[i].Items[j]);
                }
            }

            filteredAwards.Add(filteredOutput);
        }

        // The loot popup receives one entry per loot output, even when that entry's filtered items
        // are empty.
        ScreenManager.Instance.PushScreen<LootResultScreenPopup>().InitializeScreen(filteredAwards);
    }

    #endregion

    #region FRAGMENT LIST DISPLAY

    /// <summary>
    /// Only fragments with a positive quantity come from inventory, and placeholder instances are
    /// appended after them. An instance with def 150000000 becomes DefaultFragmentModel, the last
    /// such instance winning; if none matches, the earlier value is kept.
    /// </summary>
    private void CreateFragmentListElementData()
    {
        fragmentListElementModels.Clear();

        List<online.common.services.itemtx.ItemInstanceDTO> fragmentInstances = InventoryTools.GetAllFragments().Where(i => i.quantity > 0).ToList();
        List<ItemInstanceDTO> placeholderInstances = Singleton<FragmentsManager>.Instance.GetPlaceholderFragmentInstances();
        fragmentInstances.AddRange(placeholderInstances);
        for (int i = 0; i < fragmentInstances.Count; ++i)
        {
            ItemInstanceDTO inst = fragmentInstances[i];
            FragmentViewModel viewModel = new FragmentViewModel(inst);
            if (inst.itemDef_id == 150000000L)
            {
                DefaultFragmentModel = viewModel;
            }
            fragmentListElementModels.Add(new FragmentListElement.FragmentListElementModel(viewModel));
        }
    }

    /// <summary>
    /// Sorts, disposes the old elements and loads the new ones. The first element is clicked only
    /// when nothing is selected, which Build ensures, so the claim panel is filled through
    /// OnFragmentSelected.
    /// </summary>
    private void PopulateFragmentList()
    {
        SortFragmentListData();

        fragmentsScrollableList.DisposeList(false);

        fragmentsScrollableList.LoadList(fragmentListElementModels, "FragmentInventoryPool", "FragmentListElement", "FillerFragmentListElement", false);
        SelectableItemsScrollableList.SelectableListElement listElement = fragmentsScrollableList.GetFirstElement() as SelectableItemsScrollableList.SelectableListElement;
        if (listElement != null && SelectedFragmentModel == null)
        {
            fragmentsScrollableList.OnItemClick(listElement);
        }
    }

    /// <summary>
    /// Fills the middle panel and the right-hand result list for the selected fragment. For
    /// resource defs the claimed item is built as a resource view model; otherwise it is looked up
    /// in the tunable data of its data type.
    /// </summary>
    private void PopulateFragmentClaimInfo(FragmentListElement.FragmentListElementModel selectedElementModel)
    {
        Lornetro.SimFragmentDefinition fragmentDefinition = selectedElementModel.FragmentViewModel.SimDefinition;
        long claimItemDefId = fragmentDefinition.itemDefId;

        SimDataTypes claimItemDataType = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(claimItemDefId);
        Lornetro.SimItemDefinition claimItemDefinition = null;
        ItemViewModel claimItemViewModel = null;
        //item viewmodel is used for the uiview setters and other shared visualstuffs across blackcomb
        //simitemdefinition is used for general gameplay uses. itemviewmodel most of the time contains a reference to the associated objects that it holds in that instance.
        if (claimItemDataType == SimDataTypes.ResourceType)
        {
            claimItemDefinition = new Lornetro.SimItemDefinition(claimItemDataType){id = (int)claimItemDefId};
            claimItemViewModel = new ItemViewModel(
                claimItemDefinition, InventoryTools.ItemDefIdToSimLootType(claimItemDefId));
        }
        else
        {
            // The def id, cast to int, is used as the index into the tunable objects of that type,
            // and the as cast gives null when the entry is not an item definition.
            claimItemDefinition =
                GameLoader.DataManager.GetAllTunableObjectsOfType(claimItemDataType)[(int)claimItemDefId] as
                    Lornetro.SimItemDefinition;
            claimItemViewModel = new ItemViewModel(claimItemDefinition);
        }
        SelectedFragmentResultItem = claimItemViewModel;

        claimItemNameLabel.text =
            claimItemViewModel != null ? claimItemViewModel.Name : selectedElementModel.FragmentViewModel.Name;
        claimFragmentItemView.Configure(selectedElementModel.FragmentViewModel);
        claimItemView.Configure(claimItemViewModel);

        // The cost is read from SelectedFragmentModel, which OnFragmentSelected sets before
        // calling this method. A zero cost hides the cost group, and the layout is repositioned
        // either way.
        long claimCost = SelectedFragmentModel != null ? SelectedFragmentModel.ClaimCost : 0;
        claimButtonValuesLabel.text = StringFormatter.Format(claimCost);
        claimButtonValueGroup.SetActive(claimCost > 0);
        claimButtonLayout.Reposition();
        RefreshQuantityLabels(selectedElementModel.FragmentViewModel);

        RefreshActionButtonStates();

        // Populate the right side list of stuff that can be claimed with this fragment
        claimResultsItemViewModels.Clear();
        string claimItemDescKey = string.Empty;
        // Items of the Souls type are expanded into each distinct item their loot table can yield,
        // using the Default data version. Other types list only the claimed item, so they always
        // get the singular description key.
        if (claimItemDataType == Lornetro.SimDataTypes.Souls)
        {
            IDataVersionProvider dvp = BlackcombOnlineManager.Instance.DataVersionProvider;
            int dataVersion = dvp.GetVersionForData("Default");
            Lornetro.SimLootGraphNodeDefinition graphNode = claimItemDefinition.UseTable(dataVersion);

            List<long> itemDefs = new List<long>();
            AddLootTableItemViewModels(claimResultsItemViewModels, itemDefs, graphNode, dataVersion);

            claimItemDescKey = claimResultsItemViewModels.Count > 1
                ? "STR_MENU_FRAGMENTS_LOOT_DESC_DEF_P"
                : "STR_MENU_FRAGMENTS_LOOT_DESC_DEF";
        }
        else
        {
            claimResultsItemViewModels.Add(claimItemViewModel);
            
            claimItemDescKey = claimResultsItemViewModels.Count > 1
                ? "STR_MENU_FRAGMENTS_LOOT_DESC_P"
                : "STR_MENU_FRAGMENTS_LOOT_DESC";
        }
        claimItemDescLabel.text = LocManager.Instance.GetLocString(claimItemDescKey);


        // Populate right-side list
        fragmentClaimListElementModels.Clear();
        // Each result is wrapped with its character view model, or null when the item is not a
        // character.
        for (int i = 0; i < claimResultsItemViewModels.Count; ++i)
        {
            ItemViewModel itemViewModel = claimResultsItemViewModels[i];
            CharacterViewModel characterViewModel = itemViewModel as CharacterViewModel;
            fragmentClaimListElementModels.Add(
                new FragmentClaimListElement.FragmentClaimListElementModel(characterViewModel, itemViewModel));
        }
        SortClaimResultsData();

        claimResultsScrollableList.DisposeList(false);

        claimResultsScrollableList.LoadList(fragmentClaimListElementModels, "FragmentInventoryPool", "FragmentClaimListElement", "FillerListElement", false);

        // For example, 3 results are centered and do not scroll, while 5 exceed the maximum of 4
        // and scroll.
        bool contentsFillList = fragmentClaimListElementModels.Count > centerClaimContentsMaxElements;
        claimResultsScrollableList.EnableScroll(contentsFillList);
        if (!contentsFillList)
        {
            claimResultsScrollableList.CenterOnContents(fragmentClaimListElementModels.Count,
                centerClaimContentsMaxElements);
        }

        // Selects the first result, which loads its character preview when it is a character.
        SelectableItemsScrollableList.SelectableListElement listElement = claimResultsScrollableList.GetFirstElement() as SelectableItemsScrollableList.SelectableListElement;
        if (listElement != null)
        {
            claimResultsScrollableList.OnItemClick(listElement);
        }
    }

    /// <summary>
    /// Passes the held count and the required count as the first and second format arguments of the
    /// purchase indicator; for example, 7 and 10.
    /// </summary>
    private void RefreshQuantityLabels(FragmentViewModel selectedElementModel)
    {
        int fragQuantity = selectedElementModel.CurrentQuantity;
        int claimQuantity = selectedElementModel.RequiredQuantity;

        string text =
            string.Format(LocManager.Instance.GetLocString("STR_MENU_FRAGMENTS_CLAIM_DESC_PURCHASE_INDICATOR"),
                fragQuantity, claimQuantity);

        claimItemValuesLabel.text = text;
    }

    /// <summary>
    /// Walks the loot graph depth first. A loot table edge recurses with the edge's version; any
    /// other edge adds one view model per def id not yet in itemDefs, so an item reached through
    /// several branches is listed once.
    /// </summary>
    private void AddLootTableItemViewModels(List<ItemViewModel> itemViewModels, List<long> itemDefs,
        Lornetro.SimLootGraphNodeDefinition lootNode, int version)
    {
        IList<Lornetro.SimLootGraphEdgeDefinition> dataNodes = lootNode.GetEdges(version);
        Lornetro.SimItemDefinition itemDef = null;
        for (int i = 0; i < dataNodes.Count; ++i)
        {
            Lornetro.SimLootGraphEdgeDefinition edgeDef = dataNodes[i];
            if (edgeDef.LootType == Lornetro.SimLootType.LootTable)
            {
                AddLootTableItemViewModels(itemViewModels, itemDefs, (Lornetro.SimLootGraphNodeDefinition)edgeDef.Item,
                    edgeDef.Version);
            }
            else if (edgeDef.DataType == Lornetro.SimDataTypes.ResourceType)
            {
                if (!itemDefs.Contains(edgeDef.ItemDefId))
                {
                    // Resource edges are shown through a definition built from the edge's def id
                    // and data type.
                    itemDef = new Lornetro.SimItemDefinition(edgeDef.DataType){id = (int)edgeDef.ItemDefId};
                    itemViewModels.Add(new ItemViewModel(itemDef, edgeDef.LootType));
                    itemDefs.Add(edgeDef.ItemDefId);
                }
            }
            else if (edgeDef.DataType == SimDataTypes.CharacterType)
            {
                Lornetro.SimCharacterDefinition charDef = edgeDef.Item as Lornetro.SimCharacterDefinition;
                if (!itemDefs.Contains(charDef.id))
                {
                    itemViewModels.Add(
                        new CharacterViewModel(charDef));
                    itemDefs.Add(charDef.id);
                }
            }
            else
            {
                itemDef = (Lornetro.SimItemDefinition)edgeDef.Item;
                if (!itemDefs.Contains(itemDef.id))
                {
                    itemViewModels.Add(new ItemViewModel(itemDef, edgeDef.LootType));
                    itemDefs.Add(itemDef.id);
                }
            }
        }
    }

    /// <summary>
    /// Casts the list model to a fragment element model, stores its fragment as the selection and
    /// refills the claim panel.
    /// </summary>
    private void OnFragmentSelected(SelectableItemsScrollableList.SelectableListElementModel listElementModel,
        System.EventArgs e)
    {
        FragmentListElement.FragmentListElementModel model =
            listElementModel as FragmentListElement.FragmentListElementModel;
        SelectedFragmentModel = model.FragmentViewModel;

        PopulateFragmentClaimInfo(model);
    }

    #endregion

    #region CLAIM CONTENTS

    /// <summary>
    /// Shows the selected result's name and stars. Deactivating and then reactivating the
    /// notification makes Unity run its enable logic again for the new name.
    /// </summary>
    private void OnClaimItemSelected(SelectableItemsScrollableList.SelectableListElementModel listElementModel,
        System.EventArgs e)
    {
        FragmentClaimListElement.FragmentClaimListElementModel model =
            listElementModel as FragmentClaimListElement.FragmentClaimListElementModel;

        SelectedClaimItemModel = model.ItemViewModel;

        modelDisplayNameNotification.SetActive(false);
        modelDisplayNameLabel.text = SelectedClaimItemModel.Name;
        modelDisplayNameNotification.SetActive(true);

        SetStars(SelectedClaimItemModel.StarLevel);

        // Check If Selected Character has changed
        CharacterViewModel viewModel = SelectedClaimItemModel as CharacterViewModel;
        // Non-character results give null here, which clears the preview; the preview is reloaded
        // only when the character actually changes.
        if (viewModel != SelectedCharacter)
        {
            SelectedCharacter = viewModel;
            StartCoroutine(UpdateVisibleItemModel(viewModel));
        }
    }

    #endregion

    #region STARS

    /// <summary>
    /// A level of 3 activates stars 0 to 2 and hides the rest; a level of 0 hides them all.
    /// </summary>
    protected void SetStars(long starLevel)
    {
        if (starsGrid != null && stars != null)
        {
            starsGrid.gameObject.SetActive(true);

            for (int i = 0; i < stars.Length; ++i)
            {
                stars[i].SetActive(starLevel - 1 >= i);
            }

            starsGrid.Reposition();
        }
    }

    #endregion

    #region LIST SORTERS

    /// <summary>
    /// Scrolling is paused while the sort menu animates, then turned back on with a dimensions
    /// refresh afterwards.
    /// </summary>
    private void OnFragmentListSortMenuAnimStart()
    {
        fragmentsScrollableList.EnableScroll(false);
    }

    private void OnFragmentListSortMenuAnimEnd()
    {
        fragmentsScrollableList.EnableScroll(true);
        fragmentsScrollableList.DimensionsChanged = true;
    }

    /// <summary>
    /// FragmentViewModel.ProgressSortDesc is tried first and promotional status only breaks its
    /// ties, so promotional fragments move ahead only among fragments that compare equal on
    /// progress.
    /// </summary>
    private void SortFragmentListData()
    {
        fragmentSortFuncs.Clear();
        
        fragmentSortFuncs.Add(FragmentViewModel.ProgressSortDesc);
        fragmentSortFuncs.Add(PromotionalFragmentSort);

        promotionalFragmentIds = Singleton<FragmentsManager>.Instance.GetPromotionalFragmentIds();
        fragmentListElementModels.Sort(FragmentListSortFunc);
    }

    /// <summary>
    /// Returns the first non-zero comparer result, or 0 when every comparer ties; a null comparer
    /// throws.
    /// </summary>
    public int FragmentListSortFunc(FragmentListElement.FragmentListElementModel x,
        FragmentListElement.FragmentListElementModel y)
    {
        int result = 0;

        for (int i = 0; i < fragmentSortFuncs.Count; ++i)
        {
            if (fragmentSortFuncs[i] == null)
            {
                throw new System.Exception("Sorter at index: " + i + " doesn't exist. Sorter count: " +
                                    fragmentSortFuncs.Count);
            }

            int sortResult = fragmentSortFuncs[i].Invoke(x.FragmentViewModel, y.FragmentViewModel);
            if (sortResult != 0)
            {
                return sortResult;
            }
        }

        return result;
    }

    /// <summary>
    /// Puts promotional fragments before the others; two fragments of the same kind compare equal.
    /// </summary>
    private int PromotionalFragmentSort(FragmentViewModel x, FragmentViewModel y)
    {
        bool xPromotional = promotionalFragmentIds.Contains(x.ItemDefId);
        bool yPromotional = promotionalFragmentIds.Contains(y.ItemDefId);

        if ((xPromotional && yPromotional) || (!xPromotional && !yPromotional))
        {
            return 0;
        }
        return xPromotional ? -1 : 1;
    }

    /// <summary>
    /// Claim results are ordered by ItemViewModel.StarsSorterDesc alone.
    /// </summary>
    private void SortClaimResultsData()
    {
        claimResultsSortFuncs.Clear();
        
        claimResultsSortFuncs.Add(ItemViewModel.StarsSorterDesc);
        fragmentClaimListElementModels.Sort(ClaimResultsSortFunc);
    }

    /// <summary>
    /// Uses the same first-non-zero chaining as FragmentListSortFunc, applied to the claim result
    /// view models.
    /// </summary>
    public int ClaimResultsSortFunc(FragmentClaimListElement.FragmentClaimListElementModel x,
        FragmentClaimListElement.FragmentClaimListElementModel y)
    {
        int result = 0;

        for (int i = 0; i < claimResultsSortFuncs.Count; ++i)
        {
            if (claimResultsSortFuncs[i] == null)
            {
                throw new System.Exception("Sorter at index: " + i + " doesn't exist. Sorter count: " +
                                    claimResultsSortFuncs.Count);
            }

            int sortResult = claimResultsSortFuncs[i].Invoke(x.ItemViewModel, y.ItemViewModel);
            if (sortResult != 0)
            {
                return sortResult;
            }
        }

        return result;
    }

    #endregion

    #region MODEL DISPLAY

    /// <summary>
    /// Requests the character's scriptable object, waits one frame, then replaces any previous
    /// preview with a new model at characterLocator's origin on the layer named EasyTouch. It also
    /// resets the camera and registers materials before clearing the loading flag.
    /// </summary>
    private IEnumerator LoadCharacterModel(CharacterViewModel cModel)
    {
        IsLoadingCharacter = true;
        gameLoader.RequestCharacterScriptableObjectForUI(cModel);

        yield return null;
       
        ClearLoadedCharacters();

        currentLoadedModel = objectsCreator.CreateModel(cModel.Model);
        currentLoadedModel.transform.parent = characterLocator;
        currentLoadedModel.layer = LayerMask.NameToLayer("EasyTouch");
        currentLoadedModel.transform.localPosition = Vector3.zero;
        loadedCharacters.Add(currentLoadedModel);

        ResetCamera();

        characterAnimator = currentLoadedModel.GetComponent<Animator>();

        // AlwaysAnimate keeps the animator updating even when no camera sees its renderers.
        characterAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        if (shaderManager != null)
        {
            shaderManager.Initialize();
            shaderManager.AddMaterials(currentLoadedModel);
            // After the shader manager is initialized, the materials of both the model and this
            // screen's own objects are registered with it.
            shaderManager.AddMaterials(gameObject);
        }

        Extensions.UpdateShaders(currentLoadedModel);

        if (ScreenManager.Instance.GetScreenOverlay<LoadingScreen>() != null)
        {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
        }

        IsLoadingCharacter = false;
    }

    /// <summary>
    /// Destroys every tracked model and empties the list; a null or empty list is left untouched.
    /// </summary>
    private void ClearLoadedCharacters()
    {
        if (loadedCharacters != null && loadedCharacters.Count > 0)
        {
            for (int i = 0; i < loadedCharacters.Count; ++i)
            {
                Destroy(loadedCharacters[i]);
            }
            loadedCharacters.Clear();
        }
    }

    /// <summary>
    /// Waits for any running load, destroys the old preview, releases unused scriptable objects and
    /// assets, forces a garbage collection and resets the hit counter before starting a new load. A
    /// null model leaves the preview empty.
    /// </summary>
    private IEnumerator UpdateVisibleItemModel(CharacterViewModel model)
    {
        while (IsLoadingCharacter) yield return null;

        ClearLoadedCharacters();
        if (currentLoadedModel != null)
        {
            Destroy(currentLoadedModel);
        }

        // Release recycled resources
        ScriptableObjectDatabase db = Singleton<ScriptableObjectDatabase>.Instance;
        db.ResetUsage();
        db.ClearUnused();
        
        ResourceLoader.UnloadUnusedAssets();
        System.GC.Collect();

        characterHP = 0;

        if (model != null)
        {
            StartCoroutine(LoadCharacterModel(model));
        }
    }

    /// <summary>
    /// For each new model, the camera anchor starts at a 30 degree turn about the up axis.
    /// </summary>
    private void ResetCamera()
    {
        secondaryCameraAnchor.localRotation = Quaternion.identity;
        secondaryCameraAnchor.Rotate(Vector3.up, 30);
    }

    /// <summary>
    /// Shows the effect switch and fires the animator's VFX trigger for one second;
    /// characterAnimator must already be set.
    /// </summary>
    IEnumerator VFXCoroutine()
    {
        vfxSwitch.SafeSetActive(true);
        characterAnimator.SetTrigger("VFX");
        yield return new WaitForSeconds(1f);
        vfxSwitch.SafeSetActive(false);
    }

    #endregion

    #region CHARACTER ANIMATION

    /// <summary>
    /// Swipes that start on a UI button are ignored. Otherwise the horizontal movement since the
    /// previous swipe event is added to the turning speed; the first event of a swipe only records
    /// its position, so its movement is zero.
    /// </summary>
    void OnSwipe(Gesture gesture)
    {
        if (gesture.pickObject != null && gesture.pickObject.GetComponent<UIButton>() != null)
        {
            // Don't care - didn't swipe on the character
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

    /// <summary>
    /// Ending the swipe makes the next swipe start from a movement of zero.
    /// </summary>
    void OnSwipeEnd(Gesture gesture)
    {
        panning = false;
    }

    /// <summary>
    /// Acts only when a CharacterAnimator exists under this screen. A random roll below 0.35 picks
    /// attack type 0 and adds 1, below 0.7 picks type 1 and adds 2, and anything else picks type 4
    /// and adds 3; for example, a roll of 0.5 gives type 1.
    /// </summary>
    void OnDoubleTap(Gesture gesture)
    {
        CharacterAnimator animator = gameObject.GetComponentInChildren<CharacterAnimator>();

        if (animator != null)
        {
            float chance = UnityEngine.Random.Range(0f, 1f);
            if (chance < 0.35f)
            {
                characterAnimator.SetInteger("AttackType", 0);
                characterAnimator.SetTrigger("AttackTriggered");
                characterHP += 1;
            }
            else if (chance < 0.7f)
            {
                characterAnimator.SetInteger("AttackType", 1);
                characterAnimator.SetTrigger("AttackTriggered");
                characterHP += 2;
            }
            else
            {
                characterAnimator.SetInteger("AttackType", 4);
                characterAnimator.SetTrigger("AttackTriggered");
                characterHP += 3;
            }
        }
    }

    /// <summary>
    /// Plays the Buff_01 ability animation on the first CharacterAnimator found under this screen.
    /// </summary>
    void OnLongTapEnd(Gesture gesture)
    {
        CharacterAnimator animator = gameObject.GetComponentInChildren<CharacterAnimator>();

        if (animator != null)
        {
            animator.PlayAbilityAnimation(CharacterAnimator.AbilityAnimation.Buff_01);
        }
    }

    #endregion

    /// <summary>
    /// Adds the swipe movement to the turning speed instead of rotating directly; LateUpdate
    /// applies it.
    /// </summary>
    void RotateCharacter(float value)
    {
        currentCamRotation += value;
    }

    /// <summary>
    /// Each frame turns the anchor by speed times deltaTime times rotationScaler, then moves the
    /// speed toward 0 by a fraction of 5 times deltaTime; at 60 fps that removes about 8% of the
    /// speed per frame.
    /// </summary>
    void LateUpdate()
    {
        secondaryCameraAnchor.Rotate(Vector3.up, Time.deltaTime * currentCamRotation * rotationScaler);
        currentCamRotation = Mathf.Lerp(currentCamRotation, 0f, 5 * Time.deltaTime);
    }

    public static void OnRewardsButton()
    {
    }
}
