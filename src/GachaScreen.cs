/*
 * Runs a screen where the player drags soul items out of a scrolling grid onto a drop container to
 * open them for loot. On push it begins a gacha management session with the inventory client and
 * builds one list element per owned soul, sorted by star level. Scroll callbacks keep the centered
 * element selected and decide which quantity toggles can be used. A release over the drop
 * container checks gold and character space, then GachaPullSequence opens the gacha, plays effects
 * and pushes a character presentation or a loot result screen. Leaving through the back, shop or
 * fragments buttons ends the session through SendUpdateRequest and waits for the reply before
 * moving on, with IsHandlingButtonInput blocking a second exit while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using Lornetro.Events;
using blackcomb.common.services.inventory;
using online.common.services.itemtx;
using blackcomb.common.services.loot;
using blackcomb.common.versioning;
using online.client.bootstrap;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Tags;
using UnityEngine;

public class GachaScreen : BlackcombScreen, IServerRequestable
{
    [RagTag("ScrollView")]
    UIScrollView scrollView;

    [RagTag("Grid")]
    UIGrid uiGrid;

    /// <summary>
    /// Shares the "Grid" tag with uiGrid. Its centeredObject is what OnMomentumMove and
    /// OnStoppedMoving read, and turning its enabled flag off and on is how OnDragStart and
    /// OnRelease pause and resume snapping.
    /// </summary>
    [RagTag("Grid")]
    UICenterOnChild centerOnChild;

    [RagTag("DropContainer")]
    UIDragDropContainer dropContainer;

    /// <summary>
    /// Read by GetLoot: when on, the whole stack is opened. OnToggleAllButtonToggle keeps it from
    /// being on together with toggleCountButton.
    /// </summary>
    [RagTag("UseAllToggleButton")]
    UIToggle toggleAllButton;

    /// <summary>
    /// Read by GetLoot: when on, up to GlobalVars.OpenSoulCount souls are opened, but only if the
    /// stack is larger than that count.
    /// </summary>
    [RagTag("UseTenToggleButton")]
    UIToggle toggleCountButton;

    [RagTag("ListWidget")]
    UIWidget listWidget;

    [RagTag("GoldLabel")]
    UILabel goldLabel;

    [RagTag("UseNumSouls_Label")]
    UILabel soulCountLabel;

    [RagTag("Swipe_Hint")]
    GameObject swipeHint;

    [RagTag("CommonDropVFXTrigger")]
    GameObject commonDropGO;

    [RagTag("RareDropVFXTrigger")]
    GameObject rareDropGO;

    [RagTag("DragVFXTrigger")]
    GameObject dragVFXGO;

    [RagTag("VFX_gacha_BGR_Glow_Right")]
    CompoundTween dropTweenOne;

    [RagTag("VFX_gacha_BGR_Glow_Left")]
    CompoundTween dropTweenTwo;

    [RagTag("Fragments_Btn")]
    UIButton fragmentsButton;

    /// <summary>
    /// Both particle helpers get every list element's magneticVFX systems in LoadItemData.
    /// OnDestroyGachaElement takes them out again and OnCloneGachaElement adds a clone's systems.
    /// </summary>
    [SerializeField]
    BlackcombParticleMagnet particleMagnet;
    [SerializeField]
    BlackcombKillParticlesWhenRadiusEntered particleKiller;

    [SerializeField]
    GameObject gachaElementPrefab;

    /// <summary>
    /// Null until the first LoadItemData, then rebuilt on every load. CleanUpAfterGachaPull drops a
    /// soul from it once its quantity reaches zero.
    /// </summary>
    List<PlayerSoulViewModel> soulsItems;
    /// <summary>
    /// One element per entry of soulsItems, in the same order. LoadData destroys them all before a
    /// rebuild.
    /// </summary>
    List<GachaListElement> gachaListElements = new List<GachaListElement>();

    /// <summary>
    /// Seconds GachaPullSequence waits after starting the drop effects before it shows the results.
    /// </summary>
    float waitForEffects = 3.0f;

    /// <summary>
    /// Set by GachaPullSequence. OnReturn reads it when coming back from the character
    /// presentation, to decide whether a loot result popup follows.
    /// </summary>
    LootTableEvaluatorOutput sortedLootOutput;
    /// <summary>
    /// Shared buffer that CheckLootStack clears and OpenGacha fills in GetLoot. It holds one pull's
    /// output at a time, so a pull started before the previous one finishes would wipe the earlier
    /// results.
    /// </summary>
    List<LootTableEvaluatorOutput> evaluatorOutPut = new List<LootTableEvaluatorOutput>();
    CharacterPresentationScreen cScreen;

    /// <summary>
    /// Both flags are written by SendUpdateRequest and its handlers. WaitForServerResponse polls
    /// isWaitingForResponse and then reads wasUpdateInventorySuccess. That flag starts each request
    /// as true and is only cleared on a failed reply.
    /// </summary>
    bool isWaitingForResponse;
    bool wasUpdateInventorySuccess;

    public bool IsWaitingForResponse => isWaitingForResponse;

    public bool WasUpdateSuccess => wasUpdateInventorySuccess;

    /// <summary>
    /// Kept so the success handler of SendUpdateRequest can stop a running pull or exit sequence
    /// when the server rejects the update. OnPush clears both.
    /// </summary>
    Coroutine dropCoroutine;
    Coroutine leaveScreenCoroutine; 

    public PlayAudioSource rareGachaDestroyAudio;
    public PlayAudioSource commonGachaDestroyAudio;
    public PlayAudioSource dropRareEffectsAudio;
    public PlayAudioSource dropCommonEffectsAudio;
    public MultipleAudioSource backgroundSfx;

    /// <summary>
    /// Written only by RefreshFragmentsButtonState. It is true only when fragments are enabled, no
    /// tutorial is active and slot 1002 has free sequences.
    /// </summary>
    public bool FragmentsButtonAvailable { get; private set; }

    /// <summary>
    /// Snapshot taken in OnPush and OnReturn. OnReleaseGachaElement counts it as the characters
    /// already owned when it checks for space.
    /// </summary>
    List<ItemInstanceDTO> allCharList;

    public UIDragDropContainer DropContainer
    {
        get
        {
            return dropContainer;
        }
    }

    public bool tutorialOverrideStore { get; set; }

    /// <summary>
    /// Set by ReloadData when the screen is not on top, and cleared by OnReturn when it runs the
    /// deferred rebuild.
    /// </summary>
    public bool ShouldRefresh { get; set; }

    /// <summary>
    /// Chosen by WaitForServerResponse on a back exit: true goes to the world map, false goes to
    /// the home screen.
    /// </summary>
    public bool OnBackButtonGoToFirstWorld { get; set; }

    /// <summary>
    /// Re-entry guard for the three exit buttons. It is set before WaitForServerResponse starts,
    /// and that coroutine clears it at its end. OnPush and OnReturn also reset it.
    /// </summary>
    public bool IsHandlingButtonInput { get; private set; }

    /// <summary>
    /// The two toggles exclude each other: turning this one on turns the other off. That change
    /// fires the other handler, but by then only one value is true, so nothing loops.
    /// </summary>
    [RagTagEvent("UseAllToggleButton", typeof(UIToggle), "onChange")]
    public void OnToggleAllButtonToggle()
    {
        if (toggleAllButton.value && toggleCountButton.value)
        {
            toggleCountButton.value = false;
        }
    }

    [RagTagEvent("UseTenToggleButton", typeof(UIToggle), "onChange")]
    public void OnToggleCountButtonToggle()
    {
        if (toggleAllButton.value && toggleCountButton.value)
        {
            toggleAllButton.value = false;
        }
    }

    /// <summary>
    /// Order matters here. The coroutine references are cleared before anything can start a new
    /// pull or exit. The init coroutine waits for GameLoader itself, so starting it before
    /// BeginGachaManagement is harmless.
    /// </summary>
    public override void OnPush()
    {
        base.OnPush();

        ShowSwipeHint(false);

        leaveScreenCoroutine = null;
        dropCoroutine = null;

        StartCoroutine(InitializeScreenCoroutine());
        // Opens the management session. SendUpdateRequest later closes it with EndGachaManagement.
        BlackcombOnlineManager.Instance.Client.InventoryClient.BeginGachaManagement();
        AppState.ChangeAppState(EAppStates.Gacha);
        Singleton<EventBus>.Instance.Send<OnGachaScreenOpened>(new OnGachaScreenOpened());
        IsHandlingButtonInput = false;

        // Taken at push so the capacity check in OnReleaseGachaElement has an owned-character
        // count without querying on every drop.
        allCharList = InventoryTools.GetAllCharacters();
    }

    /// <summary>
    /// Unhooks the drag handlers and stops the background loop that InitializeScreen started, then
    /// has the notification service recount souls after the pulls made here.
    /// </summary>
    public override void OnPop()
    {
        base.OnPop();

        RemoveListeners();

        Singleton<AudioManager>.Instance.StopPlayingBackgroundAudioSFXLoop();

        Singleton<NotificationService>.Instance.UpdateSoulNumber();
    }

    /// <summary>
    /// Picks how to restore the screen based on which screen was just closed. Every path then
    /// resyncs the toggles, the currency display, the character snapshot and the fragments button.
    /// </summary>
    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);

        // After a character presentation, a pull that yielded more than one item also gets a loot
        // result popup listing them all. With a single item nothing more is shown.
        if (fromScreen.GetType() == typeof(CharacterPresentationScreen) && sortedLootOutput.Items.Count > 1)
        {
            LootResultScreenPopup resultScreen = ScreenManager.Instance.PushScreen<LootResultScreenPopup>();
            
            if (sortedLootOutput != null)
            {
                resultScreen.InitializeScreen(sortedLootOutput, null, onClose: null);
            }

            if (ShouldRefresh)
            {
                ShouldRefresh = false;
                StartCoroutine(InitializeScreenCoroutine());
            }
            else
            {
                // OnLeave removed the drag handlers, so they are added back here. The refresh
                // branch adds them back through InitializeScreen instead. SetListeners must only
                // follow a RemoveListeners, or every drag event would fire its handler twice.
                SetListeners();
            }
        }
        else if (fromScreen.GetType() == typeof(RealMoneyStoreScreen2) || fromScreen.GetType() == typeof(LootResultScreenPopup) ||
                 fromScreen.GetType() == typeof(FragmentInventoryScreen))
        {
            StartCoroutine(InitializeScreenCoroutine());
        }
        else
        {
            if (ShouldRefresh)
            {
                ShouldRefresh = false;
                StartCoroutine(InitializeScreenCoroutine());
            }
        }

        // Clears the exit guard so the buttons respond again. OnMomentumMove then sets the toggle
        // state to match the currently centered element.
        IsHandlingButtonInput = false;
        OnMomentumMove();

        CurrencyOverlayScreen.UpdateSocialDisplay();
        allCharList = InventoryTools.GetAllCharacters();

        RefreshFragmentsButtonState();
    }

    /// <summary>
    /// Closes the management session with EndGachaManagement, sending the completed tutorials not
    /// yet reported, while input is disabled and a blocking screen is shown. Both handlers restore
    /// input, remove the blocking screen and clear isWaitingForResponse. A server-side rejection or
    /// transport failure clears wasUpdateInventorySuccess and shows a connection popup that resets
    /// the app, unless the tutorial manager handles the error.
    /// </summary>
    public void SendUpdateRequest(bool startManagementAfterSuccess = true, bool startManagementAfterFailure = true)
    {
        isWaitingForResponse = true;
        wasUpdateInventorySuccess = true;
        ScreenManager.Instance.DisableInput();
        ScreenManager.Instance.PushScreen<NetworkDelayBlockingScreen>();

        var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

        BlackcombOnlineManager.Instance.Client.InventoryClient.EndGachaManagement(tutorialManager.GetUnsentCompletedTutorials())
                                      .WithSuccessHandler(resp =>
                                      {
                                          ScreenManager.Instance.EnableInput();
                                          ScreenManager.Instance.PopScreen<NetworkDelayBlockingScreen>();

                                          // Only the first transaction output is checked. It is
                                          // null when the response has no outputs.
                                          var gachaTx = resp.txResponse.txOutput.txInstanceOutputs.FirstOrDefault();

                                          // Any one of these counts as a rejected update: a
                                          // non-success gacha result, no transaction output, or an
                                          // unsuccessful transaction.
                                          if (resp.gachaResult != BlackcombGachaResponse.EBlackcombGachaResult.SUCCESS
                                               || gachaTx == null
                                               || !gachaTx.result.IsSuccessful())
                                          {
                                              // Stops any running pull or exit sequence so neither
                                              // continues after the rejected update.
                                              if (dropCoroutine != null)
                                              {
                                                  StopCoroutine(dropCoroutine);
                                              }

                                              if (leaveScreenCoroutine != null)
                                              {
                                                  StopCoroutine(leaveScreenCoroutine);
                                              }

                                              BlackcombOnlineManager.Instance.HandleServerError();

                                              wasUpdateInventorySuccess = false;
                                              
                                              // The tutorial manager gets the first chance to
                                              // handle the error. The popup is shown only if it
                                              // does not.
                                              bool tutorialErrorHandled = BlackcombServiceLocator.Get<BlackcombTutorialManager>().TryHandleError(NetworkDelayBlockingScreen.ERR_INTERNAL_SERVER_ERROR);
                                              if (!tutorialErrorHandled)
                                              {
                                                  ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(
                                                          "MISC_CONNECTION_ERROR",
                                                          "MISC_CHECK_CONNECTION",
                                                          Utility.GameFlowHelpers.ResetApp);
                                              }
                                          }
                                          else
                                          {
                                              //DidSendRequestAfterEndManagement is used here to WHEN A CLIENT UPDATES THE INVENTORY CACHE AFTER A NORMAL INVENTORY MANAGEMENT EVENT - 
                                              //IT ACTS LIKE A FLAG - WHEN THIS FLAG IS NOT SET TO TRUE, THE SERVER DOES NOT ERROR. 
                                              if (BlackcombOnlineManager.Instance.Client.InventoryClient.DidSendRequestAfterEndManagement)
                                              {
                                                  // Tutorials are cleared only when this flag is set.
                                                  // Otherwise they stay queued and go out with the
                                                  // next EndGachaManagement.
                                                  tutorialManager.ClearUnsentCompletedTutorials();
                                              }

                                              // Exits that stay in gacha flow, such as the shop,
                                              // reopen the session here. Back and fragments exits
                                              // pass false.
                                              if (startManagementAfterSuccess)
                                              {
                                                  BlackcombOnlineManager.Instance.Client.InventoryClient.BeginGachaManagement();
                                              }
                                          }

                                          // Cleared last, after wasUpdateInventorySuccess has its
                                          // final value, so WaitForServerResponse reads a settled
                                          // result when its poll ends.
                                          isWaitingForResponse = false;

                                      })
                                      .WithFailureHandler((failedRequest, reason, description) =>
                                      {
                                          // The local item instance cache is deleted only for HTTP
                                          // 500 and 417 replies. Other failures keep it.
                                          bool shouldClearItemCache = failedRequest.HttpStatusCode == 500 ||
                                                                      failedRequest.HttpStatusCode == 417;

                                          if (shouldClearItemCache)
                                          {
                                              BlackcombOnlineManager.Instance.DeleteItemInstanceCache();
                                          }

                                          //Enable finger
                                          ScreenManager.Instance.EnableInput();

                                          //Kill waiting screen
                                          ScreenManager.Instance.PopScreen<NetworkDelayBlockingScreen>();

                                          var tutorialManagerLocal = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

                                          bool tutorialErrorHandled = tutorialManagerLocal.TryHandleError(NetworkDelayBlockingScreen.ERR_INTERNAL_SERVER_ERROR);

                                          if (!tutorialErrorHandled)
                                          {
                                              // Inform the player that something went wrong
                                              ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(
                                                      "MISC_CONNECTION_ERROR",
                                                      "MISC_CHECK_CONNECTION",
                                                      Utility.GameFlowHelpers.ResetApp);
                                          }

                                          // Both flags are set together so a waiting
                                          // WaitForServerResponse sees the failure and skips its
                                          // transitions.
                                          isWaitingForResponse = false;
                                          wasUpdateInventorySuccess = false;
                                          return true;
                                      })
                                      .Execute();
    }

    /// <summary>
    /// Waits for GameLoader, builds the list, then waits until centerOnChild is enabled before
    /// hooking the scroll callbacks and laying out the grid. After one more frame it recenters,
    /// then runs both scroll callbacks by hand so selection and toggle state match the centered
    /// element.
    /// </summary>
    IEnumerator InitializeScreenCoroutine()
    {
        while (!GameLoader.isComplete)
        {
            yield return null;
        }
        
        InitializeScreen();

        while (!centerOnChild.enabled)
        {
            yield return null;
        }

        scrollView.onMomentumMove = OnMomentumMove;
        scrollView.onStoppedMoving = OnStoppedMoving;
        uiGrid.Reposition();
        if (ScreenManager.Instance.GetScreenOverlay(ScreenManager.LoadingScreenOverlayKey) != null)
        {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
        }

        // The particle magnet stays inactive across the one-frame wait and the recenter, and is
        // reactivated only after the selection has been applied.
        particleMagnet.gameObject.SetActive(false);

        yield return null;

        centerOnChild.Recenter();
        OnMomentumMove();
        OnStoppedMoving();

        particleMagnet.gameObject.SetActive(true);
        CurrencyOverlayScreen.UpdateSocialDisplay();
        RefreshFragmentsButtonState();
    }

    /// <summary>
    /// With nothing centered, both toggles are hidden. Otherwise each toggle's collider and fade
    /// follow the centered soul's quantity. For example, with an OpenSoulCount of 10, a quantity of
    /// 10 enables only use-all, 11 enables both, and 1 enables neither. The toggle values
    /// themselves are left as they were.
    /// </summary>
    void OnMomentumMove()
    {
        if (!centerOnChild.centeredObject)
        {
            toggleAllButton.gameObject.SetActive(false);
            toggleCountButton.gameObject.SetActive(false);
            return;
        }

        toggleAllButton.gameObject.SetActive(true);
        toggleCountButton.gameObject.SetActive(true);

        GachaListElement item = centerOnChild.centeredObject.GetComponent<GachaListElement>();
        if(item)
        {
            if (item.SoulModel.Quantity > 1)
            {
                toggleAllButton.GetComponent<BoxCollider>().enabled = true;
                toggleAllButton.GetComponent<TweenAlpha>().PlayForward();
            }
            else
            {
                toggleAllButton.GetComponent<BoxCollider>().enabled = false;
                toggleAllButton.GetComponent<TweenAlpha>().PlayReverse();
            }

            if (item.SoulModel.Quantity > GlobalVars.OpenSoulCount)
            {
                toggleCountButton.GetComponent<BoxCollider>().enabled = true;
                toggleCountButton.GetComponent<TweenAlpha>().PlayForward();
            }
            else
            {
                toggleCountButton.GetComponent<BoxCollider>().enabled = false;
                toggleCountButton.GetComponent<TweenAlpha>().PlayReverse();
            }
        }
    }

    /// <summary>
    /// Acts only when the centered element's content alpha is not exactly 1, which treats it as not
    /// yet selected. It deselects every other element, if there is more than one, and selects this
    /// one.
    /// </summary>
    void OnStoppedMoving()
    {
        if (!centerOnChild.centeredObject)
        {
            return;
        }
        
        GachaListElement item = centerOnChild.centeredObject.GetComponent<GachaListElement>();

        if (item != null && item.ContentWidget.alpha != 1.0f)
        {
            if(gachaListElements.Count > 1)
            {
                HideAllSoulBanners(item);
            }

            item.SelectedState();
        }
    }

    /// <summary>
    /// Deselects every element instantly (0 duration). Used when a drag starts.
    /// </summary>
    void HideAllSoulBanners()
    {
        for (int i = 0; i < gachaListElements.Count; i++)
        {
            gachaListElements[i].DeselectedState( 0.0f );
        }
    }

    /// <summary>
    /// Same as the other overload but skips the given element. Destroyed entries are skipped
    /// through Unity's null comparison.
    /// </summary>
    void HideAllSoulBanners(GachaListElement gachaItem)
    {
        for (int i = 0; i < gachaListElements.Count; i++)
        {
            GachaListElement listItem = gachaListElements[i];
            if(listItem != null && listItem != gachaItem)
            {
                listItem.DeselectedState(0.0f);
            }
        }
    }

    /// <summary>
    /// The gold label is reset to 0 until a drag shows a price, and the capacity label substitutes
    /// OpenSoulCount for COUNT. The list is rebuilt before the grid is enabled and before
    /// OnInitialized runs.
    /// </summary>
    void InitializeScreen()
    {
        SetGoldLabel(0);

        soulCountLabel.text = TalviNia.LocManager.Instance.GetSubstitutedLocString("GACHA_CAPACITY_AMOUNT", new[] { "COUNT" }, new object[] {GlobalVars.OpenSoulCount});

        SetListeners();
        LoadData();
        ReorderListElements();

        if(backgroundSfx != null)
        {
            Singleton<AudioManager>.Instance.StartPlayingBackgroundAudioSFXLoop(backgroundSfx);
        }

        OnInitialized();
    }

    void SetListeners()
    {
        scrollView.onDragStarted += OnDragStart;
        scrollView.onDragFinished += OnRelease;
    }

    void RemoveListeners()
    {
        scrollView.onDragStarted -= OnDragStart;
        scrollView.onDragFinished -= OnRelease;
    }

    /// <summary>
    /// DestroyImmediate removes the old elements at once rather than at the end of the frame. That
    /// way the grid never holds old and new children together while LoadItemData fills it in the
    /// same call.
    /// </summary>
    public void LoadData()
    {
        for (int i = 0; i < gachaListElements.Count; i++)
        {
            if (gachaListElements[i] != null)
            {
                DestroyImmediate(gachaListElements[i].gameObject);
            }
        }

        gachaListElements.Clear();
        if (soulsItems != null)
        {
            soulsItems.Clear();
        }

        LoadItemData();
    }

    /// <summary>
    /// Builds view models only for souls with a quantity above zero and sorts them by star level,
    /// descending. It then instantiates one element per soul under the grid, wires the element's
    /// four events to this screen and registers its magnetic VFX with both particle helpers.
    /// </summary>
    public void LoadItemData()
    {
        soulsItems = InventoryTools.GetAllSouls()
                                    .Where(i => i.quantity > 0)
                                    .Select(i => new PlayerSoulViewModel(i))
                                    .ToList();

        soulsItems.Sort(ItemViewModel.StarsSorterDesc);
        
        scrollView.ResetPosition();

        for (int i = 0; i < soulsItems.Count; i++)
        {
            GameObject listItem = Instantiate( gachaElementPrefab );
            GachaListElement gachaListElement = listItem.GetComponent<GachaListElement>();

            uiGrid.AddChild(listItem.transform);
            listItem.transform.localPosition = Vector3.zero;
            listItem.transform.localScale = Vector3.one;
            // For example, index 0 with a soul named Fire gives the name "0List_Element_Fire".
            listItem.name = string.Format("{0}List_Element_{1}", i, soulsItems[i].Name);

            gachaListElement.Configure(soulsItems[i], toggleAllButton, toggleCountButton);

            gachaListElement.OnReleaseHandler += OnReleaseGachaElement;
            gachaListElement.OnDragStartedEvent += OnDragGachaElement;
            gachaListElement.OnDestroyEvent += OnDestroyGachaElement;
            gachaListElement.OnCloneEvent += OnCloneGachaElement;

            for (int j = 0; j < gachaListElement.magneticVFX.Count; j++)
            {
                particleMagnet.systems.Add( gachaListElement.magneticVFX[j] );
                particleKiller.systems.Add( gachaListElement.magneticVFX[j] );
            }

            gachaListElements.Add(gachaListElement);
        }
    }

    /// <summary>
    /// Rebuilds now only if this screen is active and on top. Otherwise ShouldRefresh defers the
    /// rebuild until OnReturn.
    /// </summary>
    public void ReloadData()
    {
        if (gameObject.activeInHierarchy && ScreenManager.Instance.GetTopScreen() == this)
        {
            StartCoroutine(InitializeScreenCoroutine());
        }
        else
        {
            ShouldRefresh = true;
        }
    }

    /// <summary>
    /// Only enables the grid component. Nothing here reorders the elements directly.
    /// </summary>
    public void ReorderListElements()
    {
        uiGrid.enabled = true;
    }

    /// <summary>
    /// Raised when an element starts dragging. The label shows that element's price until
    /// OnReleaseGachaElement resets it.
    /// </summary>
    public void OnDragGachaElement(long price)
    {
        SetGoldLabel(price);
        dragVFXGO.SetActive(true);
    }

    public void OnDestroyGachaElement(GachaListElement gachaListElement)
    {
        for (int i = 0; i < gachaListElement.magneticVFX.Count; i++)
        {
            particleMagnet.RemoveParticleSystem(gachaListElement.magneticVFX[i]);
            particleKiller.RemoveParticleSystem(gachaListElement.magneticVFX[i]);
        }
    }

    public void OnCloneGachaElement(GachaListElement gachaListElement)
    {
        for (int i = 0; i < gachaListElement.magneticVFX.Count; i++)
        {
            particleMagnet.AddParticleSystem(gachaListElement.magneticVFX[i]);
            particleKiller.AddParticleSystem(gachaListElement.magneticVFX[i]);
        }
    }

    void SetGoldLabel( long price )
    {
        goldLabel.text = price.ToString();
    }

    IEnumerator Reposition()
    {
        yield return null;

        uiGrid.Reposition();
        centerOnChild.Recenter();
        OnMomentumMove();
    }

    /// <summary>
    /// Input is disabled on entry. Every branch that does not start a pull re-enables it through
    /// ReturnElement, and the pull branch re-enables it at the end of GachaPullSequence. The
    /// tutorial manager is told whether the drop was valid, invalid for gold, or not on the
    /// container.
    /// </summary>
    public void OnReleaseGachaElement( GachaListElement droppedElement )
    {
        // Disable player input while the gacha is being processed
        if (ScreenManager.Instance.InputEnabled)
        {
            ScreenManager.Instance.DisableInput();
        }
        
        // Did it get dropped in the valid area?
        if (dropContainer.transform.childCount > 0 && droppedElement.transform.parent == dropContainer.transform)
        {
            bool ableToTrade = ValidateGold(droppedElement.GoldCost);

            if (ableToTrade)
            {
                if (InventoryTools.IsCharacterOverflowed)
                {
                    ReturnElement(droppedElement);

                    // Inform the player that they have too many characters
                    PopupHelper.ShowOverflowPopup( () =>
                    {
                        OnBackButton();
                    }, string.Empty);
                }
                else
                {
                    // Need to ensure that the user has enough server space to complete this action
                    int expandedLimit = Mathf.Max(new int[] { BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1L) });
                    int numberOfItemsInSlot = 0;

                    if (allCharList != null)
                    {
                        numberOfItemsInSlot = allCharList.Count;
                    }

                    Queue<long> availableSequences = BlackcombOnlineManager.Instance.Client.InventoryClient.FindAllAvailableSequencesInSlot(2002L);

                    int charactersAvailable = 0;
                    if(availableSequences != null)
                    {
                        charactersAvailable = availableSequences.Count;
                    }

                    int spacesAvailable = expandedLimit - numberOfItemsInSlot + charactersAvailable;

                    if (droppedElement.Quantity > spacesAvailable)
                    {
                        ReturnElement(droppedElement);
                        ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("GACHA_SCREEN_CHARACTER_OVERFLOW_TITLE",
                                                                                   "GACHA_SCREEN_CHARACTER_OVERFLOW_TEXT", null);
                    }
                    else
                    {
                        // If the soul can be traded start the sequence else return the soul back into the grid the player started with
                        dropCoroutine = StartCoroutine(GachaPullSequence(droppedElement));

                        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("TUTORIAL_GACHA_TRADE_VALID");
                    }
                }
            }
            else
            {
                ReturnElement(droppedElement);
                
                if(backgroundSfx != null)
                {
                    Singleton<AudioManager>.Instance.StartPlayingBackgroundAudioSFXLoop(backgroundSfx);
                }

                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("TUTORIAL_GACHA_TRADE_INVALID");
            }
        }
        else
        {
            // Return the dragged target back to its orginal position in the grid or destroy it if it was a clone
            ReturnElement(droppedElement);
            
            if(backgroundSfx != null)
            {
                Singleton<AudioManager>.Instance.StartPlayingBackgroundAudioSFXLoop(backgroundSfx);
            }

            BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("TUTORIAL_GACHA_TRADE_NOTHING");
        }

        // Reset the vfx and gold label if the card was not stamped at center
        if(droppedElement.IsClone || droppedElement.transform.localPosition.x != 0)
        {
            SetGoldLabel(0);
            dragVFXGO.SetActive(false);
        }
    }

    /// <summary>
    /// An original goes back under the grid. Deactivating and reactivating it runs its OnDisable
    /// and OnEnable, and drag scrolling is turned back on. A clone is destroyed instead. Either
    /// way, input is re-enabled if it was off.
    /// </summary>
    void ReturnElement(GachaListElement droppedElement)
    {
        if (droppedElement.IsClone == false)
        {
            // Return the dragged  target back to its original position in the grid
            uiGrid.AddChild(droppedElement.transform);
            droppedElement.gameObject.SetActive(false);
            droppedElement.gameObject.SetActive(true);

            droppedElement.GetComponent<UIDragScrollView>().enabled = true;
        }
        else
        {
            droppedElement.DestroyClone();
        }
		if (ScreenManager.Instance.InputEnabled == false)
        {
            ScreenManager.Instance.EnableInput();
        }
    }

    /// <summary>
    /// Compares the quantity of the first instance of item 3002 with the cost. With no instance,
    /// the whole cost counts as missing. For example, holding 40 against a cost of 100 gives -60,
    /// so the popup asks for 60 more and its purchase button opens the store. The check passes when
    /// the difference is 0 or more.
    /// </summary>
    bool ValidateGold( long goldCost )
    {
        ItemInstanceDTO stack = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3002L);
        long totalDifference = -goldCost;
        
        if (stack != null)
        {
            totalDifference = stack.quantity - goldCost;
        }

        if (totalDifference < 0)
        {
            ScreenManager.Instance.PushScreen<GenericPopupTwo>().FillTemp(LocManager.Instance.GetLocString("MISC_NOT_ENOUGH_GOLD"),
                                                                          LocManager.Instance.GetSubstitutedLocString("MISC_PURCHASE_MORE", new[] { "COUNT" }, new object[] { Mathf.Abs(totalDifference) }),
                                                                          LocManager.Instance.GetLocString("MISC_PURCHASE_GOLD"),
                                                                          null,
                                                                          LocManager.Instance.GetLocString("MISC_CANCEL"),
                                                                          () =>
                                                                          {
                                                                              ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs());
                                                                          });
            return false;
        }

        return true;
    }

    /// <summary>
    /// A soul whose quantity reached zero is removed from soulsItems by item definition id. A clone
    /// of a soul that still has stock restores its blueprint's cloning behavior. The element's
    /// object is always destroyed, but it stays in gachaListElements, where the later null checks
    /// see it as null.
    /// </summary>
    void CleanUpAfterGachaPull(GachaListElement element, PlayerSoulViewModel soulModel)
    {
        // Check to see if the number of souls in our bucket has now dropped to zero.
        // If so, remove our list item from the UI and remove the soul from our runtime
        // cache since we no longer have it in our possession.
        if (soulModel.Quantity == 0)
        {
            if (soulsItems != null)
            {
                soulsItems.RemoveAll(s => s.ItemDefId == soulModel.ItemDefId);
            }
        }
        else if (element.IsClone)
        {
            element.cloneBluePrint.SetCloningBehavior();
        }

        DestroyImmediate(element.gameObject);
    }

    /// <summary>
    /// Checks the element, soul model and ticket stack, then opens the gacha locally, raises the
    /// gold and gacha events, and sorts the loot. It plays the destroy audio and animation, cleans
    /// up the element, runs the drop effects for waitForEffects seconds, and finally pushes the
    /// result screen. An exit for a null element or a failed open leaves input as it was.
    /// </summary>
    IEnumerator GachaPullSequence(GachaListElement element)
    {
        if (element == null)
        {
            GARLETORDebug.LogError("Trying to start Gacha Sequence with NULL element");
            yield break;
        }

        PlayerSoulViewModel soulModel = element.SoulModel;

        if (soulModel == null)
        {
            if(ScreenManager.Instance.InputEnabled == false)
            {
                ScreenManager.Instance.EnableInput();
            }
            GARLETORDebug.LogError("Trying to start Gacha Sequence with Null Soul Model");
            yield break;
        }

        long goldCost = element.GoldCost;
        // Also clears evaluatorOutPut, so GetLoot starts from an empty buffer.
        ItemInstanceDTO gachaTicketStack = CheckLootStack(soulModel);

        if (gachaTicketStack == null || gachaTicketStack.quantity <= 0)
        {
            GARLETORDebug.LogError("Player tries to trade more lootTable Items than they own");
            yield break;
        }
        
        IDataVersionProvider dataVersionProvider = BlackcombOnlineManager.Instance.DataVersionProvider;

        // Fills evaluatorOutPut. A false result stops the sequence before any event or animation.
        bool wasGachaFunctional = GetLoot(soulModel, gachaTicketStack, dataVersionProvider);

        if (wasGachaFunctional == false)
        {
            GARLETORDebug.LogError("Unable to complete gacha loot generation.");
            yield break;
        }

        // Trigger an increase/decrease in gold for the player
        Singleton<EventBus>.Instance.Send((OnEconomyEvent)new OnGoldSpentEvent(soulModel.ItemDto, (int)goldCost, "MISC_DECREMENT"));
        Singleton<EventBus>.Instance.Send<OnGachaTriggered>(new OnGachaTriggered( soulModel, evaluatorOutPut ) );

        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("TUTORIAL_GACHA_LOOT_VALUE_RECEIVED");

        SimCharacterDefinition cardPresentationModel = null;

        sortedLootOutput = UILootHelpers.SortByStarLevelThenByLootValue(UILootHelpers.FormatLoot(evaluatorOutPut), GameLoader.DataManager);

        bool isSpecialLoot = false;
        bool shouldRefreshFragments = false;

        // isSpecialLoot becomes true if any single item qualifies and then stays true. Any
        // fragment item marks the fragment notifications for an update at the end.
        foreach (LootTableEvaluatorOutput.Item item in sortedLootOutput.Items)
        {
            SimItemDefinition itemDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)item.ReferenceID, 1);

            if (!isSpecialLoot)
            {
                isSpecialLoot = IsSpecialLoot(itemDef, soulModel);
            }

            if (itemDef.dataType == SimDataTypes.Fragments)
            {
                shouldRefreshFragments = true;    
            }

        }

        if (sortedLootOutput.Items == null || sortedLootOutput.Items.Count == 0)
        {
            GARLETORDebug.LogError("Unexpected case: sortedLootOutput.Items == null || sortedLootOutput.Items.Count == 0");

            ExceptionMonitor.Report("Unexpected Case: null || count == 0.  Soul: " + soulModel.Name);

            // cleans up soul model from cached list
            CleanUpAfterGachaPull(element, soulModel);

            if(ScreenManager.Instance.InputEnabled == false)
            {
                ScreenManager.Instance.EnableInput();
            }

            yield break;
        }

        // After sorting by star level and then by loot value, only the first item decides the
        // presentation. A character opens the character presentation; anything else opens the loot
        // popup with the unsorted evaluatorOutPut.
        if (sortedLootOutput.Items[ 0 ].Type == SimLootType.Character)
        {
            // build character presentation screen
            SimItemDefinition itemDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)sortedLootOutput.Items[ 0 ].ReferenceID, 1 );
            cardPresentationModel = itemDef as SimCharacterDefinition;
        }

        // Play destroy effect
        if (isSpecialLoot)
        {
            if(rareGachaDestroyAudio != null)
            {
                rareGachaDestroyAudio.TriggerAudio();
            }
        }
        else
        {
            if(commonGachaDestroyAudio != null)
            {
                commonGachaDestroyAudio.TriggerAudio();
            }
        }

        // The element animates toward the drop container's local position. The loop polls its
        // completion flag every frame instead of waiting on the nested coroutine.
        StartCoroutine( element.AnimationSequence( DropContainer.transform.localPosition ) );

        while (!element.AnimationIsComplete)
        {
            yield return null;
        }

        CleanUpAfterGachaPull(element, soulModel);

        // When the soul is used up, the grid repositions at once to close the gap left by the
        // destroyed element.
        if (soulModel.Quantity == 0)
        {
            //reposition grid after removing soul without having to wait for delay
            uiGrid.repositionNow = true;
        }

        TriggerDropEffects(isSpecialLoot);
        
        // Wait for SFX/VFX to finish before presenting the results
        yield return new WaitForSeconds(waitForEffects);

        // Reset the drop panel underneath the gacha item
        ResetDropEffects();

        // Move on to presenting the player their gacha results
        if (cardPresentationModel != null)
        {
            cScreen = ScreenManager.Instance.PushScreen<CharacterPresentationScreen>();
            cScreen.InitializeScreen(new CharacterViewModel(cardPresentationModel, 1), CharacterPresentationScreen.Type.GACHA_RESULT, isSpecialLoot);
        }
        else
        {
            LootResultScreenPopup resultScreen = ScreenManager.Instance.PushScreen<LootResultScreenPopup>();
            resultScreen.InitializeScreen(evaluatorOutPut, true, null);
        }
        
        if (shouldRefreshFragments)
        {
            Singleton<NotificationService>.Instance.UpdateFragments();
        }

        if (ScreenManager.Instance.InputEnabled == false)
        {
            ScreenManager.Instance.EnableInput();
        }
    }

    /// <summary>
    /// A pull counts as special when the item's star level reaches the threshold for the soul's
    /// star level: 3 for souls of star level 1 or 2, and 4 for star levels 3 to 5. Any other soul
    /// star level never counts. For example, a 3-star soul yielding a 3-star item is common, while
    /// a 4-star item is special.
    /// </summary>
    public bool IsSpecialLoot(SimItemDefinition itemDef, SoulViewModel soulModel)
    {
        switch (soulModel.StarLevel)
        {
            case 1:
                return itemDef.starLevel >= 3;
            case 2:
                return itemDef.starLevel >= 3;
            case 3:
                return itemDef.starLevel >= 4;
            case 4:
                return itemDef.starLevel >= 4;
            case 5:
                return itemDef.starLevel >= 4;
            default:
                return false;
        }
    }

    /// <summary>
    /// Clears the shared loot buffer before returning the first inventory instance of the soul's
    /// item definition.
    /// </summary>
    ItemInstanceDTO CheckLootStack(PlayerSoulViewModel sModel)
    {
        evaluatorOutPut.Clear();
        long soulDefId = sModel.ItemDefId;
        
        return BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(soulDefId);
    }

    /// <summary>
    /// Picks how many souls to open. Use-all opens the whole stack. The count toggle opens
    /// OpenSoulCount only when the stack is larger than it; otherwise one soul is opened. For
    /// example, with a stack of 25 and an OpenSoulCount of 10, use-all opens 25, the count toggle
    /// opens 10 and neither opens 1. A stack of 10 with the count toggle on opens 1.
    /// </summary>
    bool GetLoot(PlayerSoulViewModel sModel, ItemInstanceDTO gachaTicketStack, IDataVersionProvider dataVersionProvider)
    {
        int openCount = toggleAllButton.value ? 
                            gachaTicketStack.quantity : 
                            (toggleCountButton.value && gachaTicketStack.quantity > GlobalVars.OpenSoulCount) ? 
                                GlobalVars.OpenSoulCount : 1;

        bool wasFunctional = BlackcombOnlineManager.Instance.Client.InventoryClient.OpenGacha(gachaTicketStack, sModel.LootTableName, openCount, evaluatorOutPut, dataVersionProvider);
        return wasFunctional;
    }

    /// <summary>
    /// Activates the common or rare drop trigger with its audio and plays both glow tweens forward.
    /// ResetDropEffects undoes all of this.
    /// </summary>
    public void TriggerDropEffects(bool isSpecialLoot)
    {
        if (!isSpecialLoot)
        {
            commonDropGO.SetActive(true);
            if(dropCommonEffectsAudio != null)
            {
                dropCommonEffectsAudio.TriggerAudio();
            }
        }
        else
        {
            rareDropGO.SetActive(true);
            if(dropRareEffectsAudio != null)
            {
                dropRareEffectsAudio.TriggerAudio();
            }
        }

        dropTweenOne.PlayForward();
        dropTweenTwo.PlayForward();
    }

    /// <summary>
    /// Turns both triggers off and rewinds both tweens, so the next pull starts from the same state
    /// whichever effect ran.
    /// </summary>
    public void ResetDropEffects()
    {
        commonDropGO.SetActive(false);
        rareDropGO.SetActive(false);

        dropTweenOne.ResetToBeginning();
        dropTweenTwo.ResetToBeginning();
    }

    /// <summary>
    /// Finds the grid child whose absolute y is closest to the scroll view's y, re-enables
    /// centering and centers on it. For example, with the scroll view at 300 and children at 0,
    /// -250 and -500, the distances are 300, 50 and 200, so the second child is chosen.
    /// </summary>
    void OnRelease()
    {
        List<Transform> items = uiGrid.GetChildList();
        Transform item = null;
        float distance = float.MaxValue;

        for (int i = 0; i < items.Count; i++)
        {
            float tmp = Mathf.Abs(scrollView.transform.localPosition.y - Mathf.Abs(items[i].localPosition.y));
            if (tmp < distance)
            {
                item = items[i];
                distance = tmp;
            }
        }

        if(item != null)
        {
            centerOnChild.enabled = true;
            centerOnChild.CenterOn(item);
        }
    }

    /// <summary>
    /// The hardware back key is polled every frame and goes through the same guarded exit as the
    /// back button.
    /// </summary>
    void Update()
    {
        if (CheckBackButtonPress())
        {
            OnBackButton();
        }
    }

    /// <summary>
    /// Deselects every banner and stops snapping so the list can move freely. OnRelease turns
    /// centering back on.
    /// </summary>
    void OnDragStart()
    {
        HideAllSoulBanners();
        centerOnChild.enabled = false;
	}

    /// <summary>
    /// Ends the management session without reopening it and transitions to the world map or home
    /// once the server confirms.
    /// </summary>
    [RagTagButton("Back_Btn")]
    public void OnBackButton()
    {
        if (IsHandlingButtonInput)
        {
            return;
        }

        IsHandlingButtonInput = true;

        leaveScreenCoroutine = StartCoroutine(WaitForServerResponse(startManagementOnSuccess: false, transitionToWorld: true));
    }

    /// <summary>
    /// Reopens the management session after the update, because the store is pushed on top of this
    /// screen. It then pushes the store or, if the store is already stacked, switches its tab to 2.
    /// </summary>
    [RagTagButton("Shop_Btn")]
    public void OnShopButton()
    {
        if (IsHandlingButtonInput)
        {
            return;
        }

        IsHandlingButtonInput = true;

        leaveScreenCoroutine = StartCoroutine(WaitForServerResponse(startManagementOnSuccess: true, transitionToWorld: false, onUpdateSuccess: () =>
        {
            if (!ScreenManager.Instance.StackContains<RealMoneyStoreScreen2>())
            {
                string[] items = StoreHelper.GetStoreCatalogs();
                bool inTutorialProcessing = ServiceLocator.Get<BlackcombTutorialManager>().IsTutorialActive;
                // Tab 2 is used during a tutorial. Otherwise the remote variable
                // "store_selected_tab" decides, and a value that fails to parse leaves the tab at
                // 0.
                int selectedTab = 0;

                if (inTutorialProcessing)
                {
                    selectedTab = 2;
                }
                else
                {
                    int.TryParse(Singleton<LeanplumManager>.Instance.GetVariable("store_selected_tab").valueString, out selectedTab);
                }

                ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(
                        items: items,
                        selectedTab: selectedTab
                );
            }
            else
            {
                RealMoneyStoreScreen2 realMoneyStoreScreen2 = ScreenManager.Instance.GetScreenInstance<RealMoneyStoreScreen2>();
                realMoneyStoreScreen2.tabController.SetActiveTab(2);
            }

            CurrencyOverlayScreen.UpdateSocialDisplay(forceDisplayDialog: true);
        }));
    }

    /// <summary>
    /// Does nothing while another exit is running or fragments are disabled. When no fragment space
    /// is free, it only shows a notice and does not set the guard. Otherwise it closes the session
    /// and opens the fragment inventory.
    /// </summary>
    [RagTagButton("Fragments_Btn")]
    public void OnFragmentsButton()
    {
        if (IsHandlingButtonInput)
        {
            return;
        }

        if (!Singleton<FragmentsManager>.Instance.IsEnabled)
        {
            return;
        }

        if (!FragmentsButtonAvailable)
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("MISC_NOTICE",
                                                                      "GACHA_SCREEN_NO_FRAGMENTS_NOTICE");
            return;
        }

        IsHandlingButtonInput = true;
        leaveScreenCoroutine = StartCoroutine(WaitForServerResponse(startManagementOnSuccess: false, transitionToWorld: false, onUpdateSuccess: () =>
        {
            ScreenManager.Instance.PushScreen<FragmentInventoryScreen>();
            CurrencyOverlayScreen.UpdateSocialDisplay(forceDisplayDialog: true);
        }));
    }
    
    /// <summary>
    /// Sends the update and polls until a reply arrives. On success it runs a server sync if one is
    /// due and waits for it. It then goes to the inventory screen if characters overflow, otherwise
    /// performs the world or home transition when asked and runs the callback. The guard is cleared
    /// at the end, unless the overflow exit ends the coroutine first.
    /// </summary>
    IEnumerator WaitForServerResponse(bool startManagementOnSuccess, bool transitionToWorld, Action onUpdateSuccess = null)
    {
        SendUpdateRequest(startManagementAfterSuccess: startManagementOnSuccess);

        while (isWaitingForResponse)
        {
            yield return null;
        }

        if (wasUpdateInventorySuccess)
        {
            if (BlackcombOnlineManager.Instance.ShouldDoServerSync())
            {
                StartCoroutine(BlackcombOnlineManager.Instance.DoServerSync());
            }

            while (BlackcombOnlineManager.Instance.ServerSyncInProgress)
            {
                yield return null;
            }

            if (InventoryTools.IsCharacterOverflowed)
            {
                Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<InventoryScreen>(
                        new InventoryScreenPayload { playerType = PlayerType.LocalPlayer });
                yield break;
            }

            if (transitionToWorld)
            {
                if (OnBackButtonGoToFirstWorld)
                {
                    SimWorldDefinition overworld = (GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.World, 5) as SimWorldDefinition);

                    WorldScreenModelPayload payload = new WorldScreenModelPayload
                    {
                            screenSimDefinition = overworld,
                            animate = false,
                            forceDisplayDialog = true
                    };

                    BlackcombScreenManager.GoToWorldMap(overworld, payload);
                }
                else
                {
                    Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(forceDisplayDialog: true);
                }
            }
            
            if (onUpdateSuccess != null)
            {
                onUpdateSuccess();
            }
        }

        IsHandlingButtonInput = false;
    }

    /// <summary>
    /// Drag handlers are removed whenever another screen takes over. OnReturn or InitializeScreen
    /// adds them back.
    /// </summary>
    public override void OnLeave(UIScreen toScreen)
    {
        RemoveListeners();

        base.OnLeave(toScreen);
    }

    /// <summary>
    /// The hint is hidden on every push. Callers pass false to hide it again.
    /// </summary>
    public void ShowSwipeHint(bool show = true)
    {
        swipeHint.gameObject.SetActive(show);
    }

    /// <summary>
    /// When fragments are disabled or a tutorial is active, the button is deactivated and marked
    /// unavailable. Otherwise it is shown and counts as available only if slot 1002 has a free
    /// sequence, and the button's state is set to "FRAGMENTS" when it does or "FRAGMENTS_FULL" when
    /// it does not.
    /// </summary>
    void RefreshFragmentsButtonState()
    {
        var bTutorial = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        bool fragmentsEnabled = Singleton<FragmentsManager>.Instance.IsEnabled && !bTutorial.IsTutorialActive;

        if (!fragmentsEnabled)
        {
            // Disable the button rather than hiding it
            // due to the way the button layout data loads and sets its own state currently
            // any state/visibility changes we make are overridden when the layout is set
            // deactivating the button avoids that, though it means we have an empty hole where the button was
            // in the UI when disabled
            fragmentsButton.gameObject.SetActive(false);

            FragmentsButtonAvailable = false;
        }
        else
        {
            fragmentsButton.gameObject.SetActive(true);

            Queue<long> availableSequences = BlackcombOnlineManager.Instance.Client.InventoryClient.FindAllAvailableSequencesInSlot(1002L);

            FragmentsButtonAvailable = availableSequences.Count > 0;

            StateCollection stateCollection =  fragmentsButton.GetComponent<StateCollection>();

            if (stateCollection != null)
            {
                stateCollection.SetState(FragmentsButtonAvailable ? "FRAGMENTS" : "FRAGMENTS_FULL", forceAssignment:false);
            }
        }
    }
}
