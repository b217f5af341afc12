/*
 * Drives the screen where the player picks characters to sacrifice: a scrollable character list
 * and a slot grid are wired to each other, and the running sacrifice value follows what is added
 * to or removed from the grid. OnPush subscribes every handler and builds the list; OnBackButton
 * unsubscribes the same set before going back to the inventory, so the two must be kept in step. A
 * sacrifice runs as click, half-second delay, requirement check, confirm popup, then a server
 * call. The success handler rebuilds the list and starts the vortex or plain sacrifice trigger
 * chain, whose completion restores the back button and input.
 */
using Lornetro.Events;
using blackcomb.common.services.inventory;
using online.client.bootstrap;
using online.common.services.itemtx;
using System;
using System.Collections.Generic;
using UnityEngine;
using TalviNia.Tags;

public class SacrificeScreen : BlackcombScreen
{
    [SerializeField] private EventTriggers eventTriggersSacrifice;
    [SerializeField] private EventTriggers eventTriggersSacrificeAndVortex;
    [SerializeField] private GameObject serverCallTrigger;

    [RagTag("ScrollableList")] private CharacterItemsScrollableList characterScrollableList;
    [RagTag("CounterWidget")] InventoryCounter counterWidget;
    [RagTag("ScrollableMenuWidget")] ScrollableListMenuWidget listMenuWidget;
    [RagTag("SacrificeGridManager")] private SacrificeGridManager gridManager;
    [RagTag("Sacrifice_Btn")] UIButton sacrificeBtn;
    [RagTag("Back_Btn")] UIButton backButton;

    /// <summary>
    /// Comparers tried in order by CharacterSortFunc; the list is cleared and rebuilt on every
    /// SortCharacterData call.
    /// </summary>
    public List<Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>> charSortFuncs = new List<Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>>();

    /// <summary>
    /// Fires only when SetCharacterData receives a different list, and it drives
    /// PopulateCharacterList while the screen is pushed.
    /// </summary>
    public event Action OnCharacterListUpdate;
    /// <summary>
    /// Static events outlive any single screen instance, so their subscribers stay attached until
    /// ResetStaticVariables clears them.
    /// </summary>
    public static event Action OnBack;
    public static event Action<int> OnSacrificeValueUpdate;
    public static event Action OnStoreValue;
    public static event Action OnShowStoredValue;

    public int SacrificeValue { get; private set; }

    public List<CharacterListElement.CharacterListElementModel> CharacterData { get; private set; }

    /// <summary>
    /// The check is by reference: passing the list already held does nothing, so a list changed in
    /// place will not redraw. CreateCharacterListElements always returns a new list, so calls that
    /// pass its result always notify.
    /// </summary>
    public void SetCharacterData(List<CharacterListElement.CharacterListElementModel> data)
    {
        if (CharacterData == data) { return; }
        CharacterData = data;
        if (OnCharacterListUpdate != null) { OnCharacterListUpdate(); }
    }

    /// <summary>
    /// Clears the base screen's statics and then this screen's static events.
    /// </summary>
    public static void ResetStaticVariables()
    {
        UIScreen.ResetStaticVariables();
        OnBack = null;
        OnSacrificeValueUpdate = null;
        OnStoreValue = null;
        OnShowStoredValue = null;
    }

    /// <summary>
    /// Sets up the screen each time it is pushed. The handler on OnCharacterListUpdate is attached
    /// before SetCharacterData runs, so that first call already sorts and loads the list. The
    /// sacrifice value is zeroed before the grid is configured.
    /// </summary>
    public override void OnPush()
    {
        base.OnPush();

        sacrificeBtn.gameObject.SetActive(true);
        backButton.isEnabled = true;

        Singleton<SacrificeManager>.Instance.OnSacrificeComplete += gridManager.Reset;
        Singleton<SacrificeManager>.Instance.OnSacrificeComplete += SacrificeComplete;

        OnCharacterListUpdate += PopulateCharacterList;
        characterScrollableList.OnCharacterSelected += gridManager.AddSacrificeCharacter;
        characterScrollableList.OnCharacterDeselected += gridManager.RemoveSacrificeCharacter;
        characterScrollableList.onBlockClick += gridManager.ShowFullSlotsWarning;

        gridManager.OnSelectCancel += characterScrollableList.DeselectCharacter;
        gridManager.OnSlotReset += characterScrollableList.DeselectCharacter;
        gridManager.OnSlotSetup += characterScrollableList.SelectCharacter;
        gridManager.OnSlotSetup += UpdateSacrificeValueOnAdd;
        gridManager.OnSlotReset += UpdateSacrificeValueOnRemove;

        eventTriggersSacrifice.OnComplete += SacrificeTriggersCompleted;
        eventTriggersSacrificeAndVortex.OnComplete += SacrificeTriggersCompleted;

        // Lets a Back press reset and despawn the grid slots through the static OnBack event.
        OnBack += gridManager.ResetAndDespawnSlots;

        SetCharacterData(CreateCharacterListElements());
        SetSacrificeValue(0);
        gridManager.Configure();
        
        // allow this item to get momentarily checked and disabled (required)
        serverCallTrigger.SetActive(false);

        // Hides the loading overlay if it is still up, and shows the currency overlay only if it
        // is missing or not pushed, so it is not pushed a second time.
        LoadingScreen loadingScreen = ScreenManager.Instance.GetScreenOverlay<LoadingScreen>();
        if(loadingScreen != null)
        {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
        }

        CurrencyOverlayScreen currencyScreen = ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>();
        if(currencyScreen == null || !currencyScreen.IsPushed)
        {
            ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
        }

        CurrencyOverlayScreen.UpdateSocialDisplay(inventory: false, currencies: true);

        Singleton<EventBus>.Instance.Send(new OnSacrificeStart());
    }

    /// <summary>
    /// Completion handler shared by both trigger chains: after the sacrifice animation it gives
    /// back the back button and turns input on if it is still off.
    /// </summary>
    private void SacrificeTriggersCompleted(EventTrigger eventTrigger)
    {
        backButton.isEnabled = true;
        if (!ScreenManager.Instance.InputEnabled)
        {
            ScreenManager.Instance.EnableInput();
        }
           
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
        CurrencyOverlayScreen.UpdateSocialDisplay(inventory: false, currencies: true);
    }

    /// <summary>
    /// Zeroes the total after each finished sacrifice; gridManager.Reset is attached to the same
    /// event, so the grid and the total clear together.
    /// </summary>
    private void SacrificeComplete()
    {
        SetSacrificeValue(0);
    }

    /// <summary>
    /// Saves the current sort options, sorts CharacterData in place, refreshes the sort buttons
    /// from the saved states, then reloads the list and the counter.
    /// </summary>
    private void PopulateCharacterList()
    {
        Singleton<SortingManager>.Instance.SaveSacrificeSortOptions(listMenuWidget);
        SortCharacterData();
        ConfigureSortButtons();
        characterScrollableList.DisposeList(); // Dispose needed to clear currently selected.
        characterScrollableList.LoadList(CharacterData, 0, 0, 0);

        // don't clear center, just update counter
        counterWidget.UpdateCounter(InventoryCounter.type.CHARACTER);
    }

    /// <summary>
    /// This is the directly bound signal receiver for the Back Button located on the Sacrifice Screen. It is returning the player to the Inventory Screen.
    /// </summary>
    [RagTagButton("Back_Btn")]
    public void OnBackButton()
    {
        // While a sacrifice is in progress Back does nothing, so handlers are not removed
        // mid-request.
        if (Singleton<SacrificeManager>.Instance.IsSacrificeInProgress)
        {
            return; // ignore back button if it's currently clicked with another thread.
        }

        Singleton<SortingManager>.Instance.SaveSacrificeSortOptions(listMenuWidget);

        // Raised before OnBack is unsubscribed from the grid, so the grid's slots are reset and
        // despawned on the way out.
        if (OnBack != null) { OnBack(); }
        // Undoes every subscription made in OnPush. A handler added there but not removed here
        // would fire twice after the next push.
        Singleton<SacrificeManager>.Instance.OnSacrificeComplete -= gridManager.Reset;
        OnCharacterListUpdate -= PopulateCharacterList;
        characterScrollableList.OnCharacterSelected -= gridManager.AddSacrificeCharacter;
        characterScrollableList.OnCharacterDeselected -= gridManager.RemoveSacrificeCharacter;
        characterScrollableList.onBlockClick -= gridManager.ShowFullSlotsWarning;
        Singleton<SacrificeManager>.Instance.OnSacrificeComplete -= SacrificeComplete;
        gridManager.OnSelectCancel -= characterScrollableList.DeselectCharacter;
        gridManager.OnSlotReset -= characterScrollableList.DeselectCharacter;
        gridManager.OnSlotSetup -= characterScrollableList.SelectCharacter;
        gridManager.OnSlotSetup -= UpdateSacrificeValueOnAdd;
        gridManager.OnSlotReset -= UpdateSacrificeValueOnRemove;

        eventTriggersSacrifice.OnComplete -= SacrificeTriggersCompleted;
        eventTriggersSacrificeAndVortex.OnComplete -= SacrificeTriggersCompleted;

        OnBack -= gridManager.ResetAndDespawnSlots;

        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<InventoryScreen>(new InventoryScreenPayload()
        {
            playerType = PlayerType.LocalPlayer
        });
    }

    /// <summary>
    /// Clears the in-progress flag, which lets Back work again, and turns input back on as a
    /// fallback in case the triggers never reported completion.
    /// </summary>
    public void FlagSacrificeVFXComplete()
    {
        Singleton<SacrificeManager>.Instance.FlagSacrificeProgress(false);

        // there a possibility triggers didn't pass completion status (>= 30 seconds in a previous unity version)
        if (!ScreenManager.Instance.InputEnabled)
        {
            ScreenManager.Instance.EnableInput();
        }
    }

    /// <summary>
    /// Locks the screen for the server request: input off, sacrifice button hidden, server-call
    /// marker shown, and OnStoreValue raised so listeners can record the value before the request.
    /// </summary>
    private void SacrificeCharacters(List<ItemInstanceDTO> characters)
    {
        if(ScreenManager.Instance.InputEnabled)
        {
            ScreenManager.Instance.DisableInput();
        }

        sacrificeBtn.gameObject.SetActive(false);
        serverCallTrigger.SetActive(true);

        if (OnStoreValue != null) { OnStoreValue(); }

        Singleton<SacrificeManager>.Instance.SacrificeCharacters(characters)
            // Then we update our data set.
            .WithSuccessHandler(delegate (BlackcombSacrificeResponse resp)
            {
                // Passing a freshly built list always raises OnCharacterListUpdate, so the
                // sacrificed characters leave the visible list before the animation starts.
                SetCharacterData(CreateCharacterListElements());
                // The vortex chain is checked first, so when both loot kinds apply, only the
                // sacrifice-and-vortex triggers run. When neither applies, no trigger runs and the
                // back button is turned on here.
                if (Singleton<SacrificeManager>.Instance.IsVortexLoot())
                {
                    eventTriggersSacrificeAndVortex.Begin();
                }
                else if (Singleton<SacrificeManager>.Instance.IsSacrificeLoot())
                {
                    eventTriggersSacrifice.Begin();                    
                }
                else
                {
                    backButton.isEnabled = true;
                }

                serverCallTrigger.SetActive(false);

                // update any shards earned to client display
                ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>().UpdateStaminaDisplay();
            })
            .WithFailureHandler(delegate(IRequestInfo reqInfo, int reason, string desc)
            {
                // On failure the back button comes back and the screen music restarts, if an audio
                // manager exists. Returning true is passed back to the request's failure handling.
                backButton.isEnabled = true;

                if (Singleton<AudioManager>.Exists)
                {
                    Singleton<AudioManager>.Instance.StopMusic();
                    Singleton<AudioManager>.Instance.PlayScreenMusic();
                }

                return true;
            })
            .Execute();
    }

    /// <summary>
    /// Builds a popup for a character that cannot be sacrificed: the locked message when IsLocked
    /// is set, and the muted message in every other case.
    /// </summary>
    private void OnSacrificeBlocked(PlayerCharacterViewModel character)
    {
        string popupMessage = character.IsLocked ? StringTableBase<StringTable>.Instance.GetString("popup_text_cannot_sacrifice_locked_character") : StringTableBase<StringTable>.Instance.GetString("popup_text_cannot_sacrifice_muted_character");
        ScreenManager.Instance.PushScreen<GenericPopupThree>().Fill(StringTableBase<StringTable>.Instance.GetString("popup_title_sacrifice"), popupMessage, false, StringTableBase<StringTable>.Instance.GetString("button_ok"), null);
    }
    
    /// <summary>
    /// Builds list models from all characters. Muted characters are left out, and locked ones get
    /// the three-argument model with both flags false. Only indices below chars.Count add entries,
    /// so the result never holds more models than there are characters. Capacity is reserved for
    /// the slot limit plus one when the slot maximum is not reached. For example, a limit of 50
    /// with 30 characters and no maximum reserves 51 entries.
    /// </summary>
    public List<CharacterListElement.CharacterListElementModel> CreateCharacterListElements() 
    {
        List<blackcomb.common.IItemDataProvider> chars = InventoryTools.GetAllCharactersWithOverFlow2();

        // grab limits to set scroll and empty slots correctly
        int limit = Mathf.Max(BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1L), chars.Count);
        bool maxLimitReached = BlackcombOnlineManager.Instance.Client.InventoryClient.IsMaxSlotLimitReached(1L);

        List<CharacterListElement.CharacterListElementModel> elemAndType = new List<CharacterListElement.CharacterListElementModel>();
        int count = limit + (maxLimitReached ? 0 : 1);
        elemAndType.Capacity = Math.Max(count, elemAndType.Capacity);
        for (int i = 0; i < limit; i++)
        {
            if (i < chars.Count)
            {
                PlayerCharacterViewModel character = new PlayerCharacterViewModel(chars[i]);
                if (character.Muted)
                {
                    continue;
                }

                if (character.IsLocked)
                {
                    elemAndType.Add(new CharacterListElement.CharacterListElementModel(character, false, false));
                }
                else
                {
                    elemAndType.Add(new CharacterListElement.CharacterListElementModel(character, false));
                }
            }
        }

        return elemAndType;
    }

    /// <summary>
    /// This is the directly bound signal receiver for the Sacrifice Button located on the Sacrifice Screen.  This will sacrifice the characters currently placed in the grid.
    /// </summary>
    [RagTagButton("Sacrifice_Btn")]
    public void OnSacrificeClick()
    {
        // Don't allow the player to click twice and sacrifice two sets of characters (_button can be pressed rapidly before a call can be made).
        CancelInvoke("ShowConfirmSacrificePopup");
        // Don't allow cooldown click if custom click interval is cancelled
        CancelInvoke("HandleCustomClickInterval");

        // need some kind of responsiveness
        Invoke("ShowConfirmSacrificePopup", 0.5f);
    }

    /// <summary>
    /// Turns off Back, then asks the manager to check the requirements, passing OnBackButton as the
    /// second callback. The grid's characters are read when the first callback runs. The confirm
    /// action holds that same list, so it sacrifices exactly what the popup showed.
    /// </summary>
    private void ShowConfirmSacrificePopup()
    {
        backButton.isEnabled = false;
        Singleton<SacrificeManager>.Instance.CheckSacrificeRequirements(() =>
        {
            List<ItemInstanceDTO> sacrificeCharacters = gridManager.GetSacrificeCharacters();
            ConfirmSacrificePopup popup = ScreenManager.Instance.PushScreen<ConfirmSacrificePopup>();
            popup.Configure(() => SacrificeCharacters(sacrificeCharacters), sacrificeCharacters);
            // Runs when the popup's pop transition completes, so input and Back are settled by
            // whether the player confirmed.
            EventDelegate.Add(popup.Transitioner.PopTransitionComplete, OnConfirmSacrificeTransitionComplete);
        }, OnBackButton);
    }

    /// <summary>
    /// If the player confirmed, a sacrifice is in progress and input stays off until the trigger
    /// chain finishes. If the popup was dismissed, only the back button needs to come back.
    /// </summary>
    private void OnConfirmSacrificeTransitionComplete()
    {
        // if we can lock it quickly before the server call, we can lock before any locks are
        // determined, and bring input back on if it never happens.
        // This is needed since checking for callbacks will not work when app comes in and out 
        // of focus.
        if (Singleton<SacrificeManager>.Instance.IsSacrificeInProgress)
        {
            if (ScreenManager.Instance.InputEnabled)
            {
                ScreenManager.Instance.DisableInput();
            }
        }
        else
        {
            backButton.isEnabled = true;
        }
    }

    [RagTagButton("Info_Btn")]
    public void ShowRewardInfo()
    {
        ScreenManager.Instance.PushScreen<SacrificeInfoPopup>();
    }

    /// <summary>
    /// Adds the character's computed value to the running total. The remove handler subtracts the
    /// same computation, so adding and then removing one character returns the total to where it
    /// was, as long as the character's stats have not changed in between.
    /// </summary>
    public void UpdateSacrificeValueOnAdd(PlayerCharacterViewModel character)
    {
        int skillshardCount = SacrificeHelper.GetSkillShardCount(character.ItemDTO.meta);
        int sacrificeValue = character.SacrificeValue;
        SetSacrificeValue(SacrificeValue + SacrificeHelper.CalculateSacrificeValue(character.Level, character.MaxLevel, (int)character.StarLevel, skillshardCount, sacrificeValue));
    }

    public void UpdateSacrificeValueOnRemove(PlayerCharacterViewModel character)
    {
        int skillshardCount = SacrificeHelper.GetSkillShardCount(character.ItemDTO.meta);
        int sacrificeValue = character.SacrificeValue;
        SetSacrificeValue(SacrificeValue - SacrificeHelper.CalculateSacrificeValue(character.Level, character.MaxLevel, (int)character.StarLevel, skillshardCount, sacrificeValue));
    }

    /// <summary>
    /// The event is raised only on a real change. Calling SetSacrificeValue(0) when the total is
    /// already 0 does not notify listeners.
    /// </summary>
    private void SetSacrificeValue(int value) 
    {
        if (SacrificeValue != value)
        {
            SacrificeValue = value;
            if (OnSacrificeValueUpdate != null) { OnSacrificeValueUpdate(value); }
        }
    }

    #region Sorting
    /// <summary>
    /// A change of sort parameters re-runs the full populate and sort. The hookup is skipped if the
    /// widget reference is null when the component is enabled, and it is not retried here.
    /// </summary>
    private void OnEnable()
    {
        if (listMenuWidget != null)
        {
            listMenuWidget.OnParameterChange += PopulateCharacterList;
            listMenuWidget.OnAnimationStart += OnWidgetAnimationStart;
            listMenuWidget.OnAnimationEnd += OnWidgetAnimationEnd;
        }
        
    }

    private void OnDisable()
    {
        if (listMenuWidget != null)
        {
            listMenuWidget.OnParameterChange -= PopulateCharacterList;
            listMenuWidget.OnAnimationStart -= OnWidgetAnimationStart;
            listMenuWidget.OnAnimationEnd -= OnWidgetAnimationEnd;
        }
        
    }

    /// <summary>
    /// Scrolling is paused while the sort menu animates. When the animation ends, the list is
    /// flagged so it can take up its changed size.
    /// </summary>
    private void OnWidgetAnimationStart()
    {
        characterScrollableList.EnableScroll(false);
    }

    private void OnWidgetAnimationEnd()
    {
        characterScrollableList.EnableScroll(true);
        characterScrollableList.DimensionsChanged = true;
    }

    private void ConfigureSortButtons()
    {
        Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState> sortStates = Singleton<SortingManager>.Instance.GetOrCreateSortingParams().sacrCharSortStates;
        listMenuWidget.Configure(sortStates);
    }

    /// <summary>
    /// Rebuilds the comparer chain. The locked comparer always comes first. Next come the active
    /// sort buttons, each ascending or descending, or the default agent, stars, level and class
    /// order when no sort is active. Name and then Id come last, so two different characters never
    /// compare as equal.
    /// </summary>
    private void SortCharacterData()
    {
        charSortFuncs.Clear();
        charSortFuncs.Add(PlayerCharacterViewModel.LockedSorter);
        SortingManager.SortingParamStates sortingParameterState = Singleton<SortingManager>.Instance.GetOrCreateSortingParams();
        if (listMenuWidget.IsSortActive)
        {
            foreach (KeyValuePair<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState> kvp in sortingParameterState.sacrCharSortStates)
            {
                switch (kvp.Value)
                {
                    case SortingDefinitions.SortingButtonState.DISABLED:
                        // No action;
                        break;
                    case SortingDefinitions.SortingButtonState.ACTIVE_ASC:
                        charSortFuncs.Add(kvp.Key.ascSortFunc);
                        break;
                    case SortingDefinitions.SortingButtonState.ACTIVE_DESC:
                        charSortFuncs.Add(kvp.Key.descSortFunc);
                        break;
                }
            }
        }
        else
        {
            charSortFuncs.Add(PlayerCharacterViewModel.AgentSorterDesc);
            charSortFuncs.Add(PlayerCharacterViewModel.StarsSorterAsc);
            charSortFuncs.Add(PlayerCharacterViewModel.LevelSorterAsc);
            charSortFuncs.Add(PlayerCharacterViewModel.ClassSorterAsc);
        }
        // Need to tie break with Name, then ID to achieve a consistent order.
        charSortFuncs.Add(PlayerCharacterViewModel.NameSorterAsc);
        charSortFuncs.Add(PlayerCharacterViewModel.IdSorterAsc);
        CharacterData.Sort(CharacterSortFunc);
    }

    /// <summary>
    /// Uses the models' own CompareTo first, and consults the comparer chain only when that ties
    /// and x is a normal element. The first comparer that returns non-zero decides. For example, if
    /// the locked comparer ties and the name comparer returns -1, x sorts before y and Id is never
    /// checked.
    /// </summary>
    public int CharacterSortFunc(CharacterListElement.CharacterListElementModel x, CharacterListElement.CharacterListElementModel y)
    {
        if (charSortFuncs == null)
        {
            // Null comparers or elements throw an exception rather than returning an order, so a
            // bad entry stops the sort instead of scrambling it.
            throw new Exception("Assert: Character Sort Functions list null");
        }

        if (x == null)
        {
            throw new Exception("Assert: Character x is null.");
        }

        if (y == null)
        {
            throw new Exception("Assert: Character y is null.");
        }

        int returnVal = x.CompareTo(y);
        if (returnVal == 0 && x.IsNormal)
        {
            for (int i = 0; i < charSortFuncs.Count; i++)
            {
                if (charSortFuncs[i] == null)
                {
                    throw new Exception("Assert: charSortFuncs[" + i + "] is null in method CharacterSortFunc. Functions Count: " + charSortFuncs.Count);
                }

                int testret = charSortFuncs[i](x.pCharModel, y.pCharModel);
                if (testret != 0)
                {
                    return testret;
                }
            }
        }
        return returnVal;
    }
    #endregion
}
