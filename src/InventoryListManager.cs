/*
 * Drives the inventory screen's character list and talisman list, showing one at a time and
 * rebuilding or reusing each on request. DisplayList is the entry point: it sets the sell and
 * sacrifice buttons, saves or fetches sort states through SortingManager, fills element models
 * from local or remote inventory, sorts them with a chain of comparers and passes them to the
 * matching scrollable list. Per-list loaded flags let a switch back to a list show its built
 * contents without rebuilding them. The menu widget's events, hooked in OnEnable and unhooked in
 * OnDisable, trigger re-sorts and pause scrolling while the widget animates.
 */
using UnityEngine;
using TalviNia.Tags;
using TalviNia;
using System;
using System.Collections.Generic;
using Lornetro;
using blackcomb.common;
using blackcomb.common.services.inspect;
using online.common.services.photon;

public partial class InventoryListManager : MonoBehaviour
{
    /// <summary>
    /// Bound by RagTag name; Awake, the widget handlers and the display paths use both list fields
    /// without null checks, so they must be bound before this component is enabled.
    /// </summary>
    [RagTag("CharacterHorizontalScrollView")]
    private InventoryItemsScrollableList characterScrollableList;
    [RagTag("TalismanHorizontalScrollView")]
    private InventoryItemsScrollableList talismanScrollableList;

    [RagTag("ScrollableMenuWidget")]
    private ScrollableListMenuWidget listMenuWidget;

    [RagTag("CounterWidget")]
    private InventoryCounter counterWidget;

    /// <summary>
    /// DisplayList throws when this button is unbound, while the sacrifice button below is optional
    /// and simply left alone when null.
    /// </summary>
    [RagTag("Sell_Btn")]
    private GameObject sell_Btn;

    [RagTag("Sacrifice_Btn")]
    private GameObject sacrifice_Btn;

    /// <summary>
    /// Rebuilt from scratch by the Load methods, sorted in place by the Display methods and then
    /// handed to the scrollable lists as their element models.
    /// </summary>
    private List<CharacterListElement.CharacterListElementModel> characterListElements = new List<CharacterListElement.CharacterListElementModel>();
    private List<TalismanListElement.TalismanListElementModel> talismanListElements = new List<TalismanListElement.TalismanListElementModel>();

    /// <summary>
    /// Comparer chains rebuilt on every sort; CharacterSortFunc and TalismanSortFunc walk them in
    /// order and the first nonzero result decides the pair.
    /// </summary>
    public List<Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>> charSortFuncs = new List<Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>>();
    public List<Func<PlayerTalismanViewModel, PlayerTalismanViewModel, int>> talismanSortFuncs = new List<Func<PlayerTalismanViewModel, PlayerTalismanViewModel, int>>();

    private TweenPosition listTweenPosition;

    private InventoryScreen inventoryScreen;
    /// <summary>
    /// Set true by the Load methods and never reset here; while false, DisplayList forces a reload
    /// the first time that list becomes current.
    /// </summary>
    private bool characterDataLoaded = false;
    /// <summary>
    /// Set once the matching list has been handed its models, and exposed read-only below.
    /// </summary>
    private bool characterListDisplayed = false;
    private bool talismanDataLoaded = false;
    private bool talismanListDisplayed = false;

    public GameObject CharacterListObject{ get { return characterScrollableList.gameObject; } }
    public GameObject TalismanListObject{ get { return talismanScrollableList.gameObject; } }

    /// <summary>
    /// Looked up through ServiceLocator on first access and cached; while the lookup returns null
    /// it is retried on every access.
    /// </summary>
    public InventoryScreen InventoryScreen
    {
        get
        {
            if (inventoryScreen == null)
            {
                inventoryScreen = ServiceLocator.Get<InventoryScreen>();
            }
            return inventoryScreen;
        }
    }

    public bool CharacterListDisplayed { get { return characterListDisplayed; } }

    public bool TalismanListDisplayed { get { return talismanListDisplayed; } }
    /// <summary>
    /// Assigned only when DisplayList sees a list type change, so it stays null until the first
    /// call and is null for any type other than the two known ones.
    /// </summary>
    public InventoryItemsScrollableList CurrentList { get; private set; }


    /// <summary>
    /// Requires a TweenPosition on the same GameObject; the callback registered below runs each
    /// time that tween finishes.
    /// </summary>
    void Awake()
    {
        listTweenPosition = GetComponent<TweenPosition>();

        //Delayed force dimension generation after TweenPosition finish their animation
        listTweenPosition.onFinished.Add(new EventDelegate(delegate ()
        {
            // Only the character list is flagged here, making it recompute its dimensions once the
            // slide has settled.
            characterScrollableList.DimensionsChanged = true;
        }));
    }

    /// <summary>
    /// Each enable subscribes to the menu widget and replays the slide-in tween from its start
    /// state.
    /// </summary>
    void OnEnable()
    {
        listMenuWidget.OnParameterChange += OnDataSortChange;
        listMenuWidget.OnAnimationStart += OnWidgetAnimationStart;
        listMenuWidget.OnAnimationEnd += OnWidgetAnimationEnd;

        listTweenPosition.PlayForward();
    }

    /// <summary>
    /// Scrolling is frozen for both lists while the widget animates, and restored together with a
    /// dimension refresh when it ends.
    /// </summary>
    private void OnWidgetAnimationStart()
    {
        EnableScrollers(false);
    }

    private void OnWidgetAnimationEnd()
    {
        EnableScrollers(true);
        characterScrollableList.DimensionsChanged = true;
    }

    private void EnableScrollers(bool enable)
    {
        characterScrollableList.EnableScroll(enable);
        talismanScrollableList.EnableScroll(enable);
    }

    /// <summary>
    /// The null check lets disable run even when the widget field is unbound; the three
    /// unsubscriptions mirror OnEnable.
    /// </summary>
    void OnDisable()
    {
        if (listMenuWidget != null)
        {
            listMenuWidget.OnParameterChange -= OnDataSortChange;
            listMenuWidget.OnAnimationStart -= OnWidgetAnimationStart;
            listMenuWidget.OnAnimationEnd -= OnWidgetAnimationEnd;
        }
    }

    /// <summary>
    /// Example: showing TALISMAN while CHARACTER is current, without reload and with talismans
    /// never loaded, saves the character sort state, makes the talisman list current, forces a
    /// reload, builds and displays it. Switching back then finds characterDataLoaded true, so the
    /// built character list is simply re-enabled.
    /// </summary>
    public void DisplayList(InventoryItemsScrollableList.ListElementType listType, bool reloadData, bool initialSetup = false)
    {
        // Both checks throw instead of returning, so a missing screen or unbound sell button
        // aborts the whole display.
        if (InventoryScreen == null)
            throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD677, ", 5112));
        if (sell_Btn == null)
            throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD964, ", 9085));
        // Selling is offered only when inspecting the local player; sacrifice additionally needs
        // SacrificeManager to report it as enabled.
        sell_Btn.SetActive(InventoryScreen.isLocalInspect);
        if (sacrifice_Btn != null)
            sacrifice_Btn.SetActive(Singleton<SacrificeManager>.Instance.IsSacrificeEnabled && InventoryScreen.isLocalInspect);

        // CurrentListType still holds the type shown by the previous call at this point.
        bool listHasChanged = (listType != CurrentListType);

        // The buttons above are refreshed even when this early return skips everything else.
        if (!listHasChanged && !reloadData)
            return;

        SortingManager.SortingParamStates sortingParams = null;
        // CurrentListType is only reassigned further down, so UpdateSortState records the widget's
        // current sort state under the outgoing list type; moving the assignment above this would
        // file it under the new type.
        if(!initialSetup)
        {
            //Update sort states based on the previous list
            sortingParams = Singleton<SortingManager>.Instance.UpdateSortState(InventoryScreen.Payload.playerType, CurrentListType == InventoryItemsScrollableList.ListElementType.CHARACTER ? SimDataTypes.CHARACTER : SimDataTypes.TALISMAN, listMenuWidget);
        }
        else
        {
            sortingParams = Singleton<SortingManager>.Instance.GetOrCreateSortingParams(inventoryScreen.Payload.playerType);
        }

        if (listHasChanged)
        {
            CurrentListType = listType;
            switch (CurrentListType)
            {
                case InventoryItemsScrollableList.ListElementType.CHARACTER:
                    CurrentList = characterScrollableList;
                    // A list that has never been loaded is built on its first display even when
                    // the caller asked for no reload.
                    reloadData = reloadData || !characterDataLoaded;
                    listMenuWidget.Configure<PlayerCharacterViewModel>(sortingParams.charSortStates);
                    break;
                case InventoryItemsScrollableList.ListElementType.TALISMAN:
                    CurrentList = talismanScrollableList;
                    reloadData = reloadData || !talismanDataLoaded;
                    listMenuWidget.Configure<PlayerTalismanViewModel>(sortingParams.talisimanSortStates);
                    break;
                default:
                    CurrentList = null;
                    break;
            }
        }

        if (reloadData)
        {
            // The list's old elements are disposed before its models are rebuilt; LoadListData
            // receives true here, so it always reloads the requested type.
            CurrentList.DisposeList(true);
            LoadListData(listType, reloadData);
            // Both lists are hidden so that only the Display method called below reactivates the
            // requested one.
            DisableLists();
            if (counterWidget == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD709, ", 9031));
            switch (listType)
            {
                case InventoryItemsScrollableList.ListElementType.CHARACTER:
                    DisplayCharactersList(initialSetup);
                    break;
                case InventoryItemsScrollableList.ListElementType.TALISMAN:
                    DisplayTalismansList(initialSetup);
                    break;
            }
        }
        else if (!reloadData)
        {
            // With no reload, the already built list for listType is shown and the other one
            // hidden.
            EnableList(listType);
        }
        // The counter is refreshed on both the reload and the reuse path.
        UpdateCounter(listType);

        // Throws when no NotificationService exists; otherwise the new markers for the tag of the
        // current list are cleared each time a list is displayed.
        if (!Singleton<NotificationService>.Exists) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD776, ", 6030));
        // remove the new labels
        switch (CurrentListType)
        {
            case InventoryItemsScrollableList.ListElementType.CHARACTER:
                Singleton<NotificationService>.Instance.MarkAllItemsFromTagAsNotNew(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD821, ", 8247));
                break;
            case InventoryItemsScrollableList.ListElementType.TALISMAN:
                Singleton<NotificationService>.Instance.MarkAllItemsFromTagAsNotNew(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD846, ", 7757));
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Types other than CHARACTER and TALISMAN leave the counter untouched.
    /// </summary>
    private void UpdateCounter(InventoryItemsScrollableList.ListElementType elementType)
    {
        switch (elementType)
        {
            case InventoryItemsScrollableList.ListElementType.CHARACTER:
                counterWidget.UpdateCounter(InventoryCounter.type.CHARACTER, InventoryScreen.Payload);
                break;
            case InventoryItemsScrollableList.ListElementType.TALISMAN:
                counterWidget.UpdateCounter(InventoryCounter.type.TALISMAN, InventoryScreen.Payload);
                break;
        }
    }

    /// <summary>
    /// Refreshes the visible elements in place without rebuilding or re-sorting the models.
    /// </summary>
    public void ForceElementRefreshForCurrentList()
    {
        if (CurrentList != null)
        {
            CurrentList.ForceElementRefresh();
        }
    }

    /// <summary>
    /// Local inspection reads the screen's own data providers, while remote inspection loads the
    /// player identified by Payload.userId; nothing is loaded when the data is unchanged and
    /// already loaded.
    /// </summary>
    private void LoadListData(InventoryItemsScrollableList.ListElementType listType, bool inventoryDataChanged)
    {
        if (listType == InventoryItemsScrollableList.ListElementType.CHARACTER)
        {
            if (inventoryDataChanged || !characterDataLoaded)
            {
                if (InventoryScreen.isLocalInspect)
                    LoadCharactersListData();
                else
                    LoadRemoteCharactersListData(InventoryScreen.Payload.userId);
            }
        }
        if (listType == InventoryItemsScrollableList.ListElementType.TALISMAN)
        {
            if (inventoryDataChanged || !talismanDataLoaded)
            {
                if (InventoryScreen.isLocalInspect)
                    LoadTalismansListData();
                else
                    LoadRemoteTalismansListData(InventoryScreen.Payload.userId);
            }
        }
    }

    /// <summary>
    /// Disposes both lists at once, forwarding clearData to each.
    /// </summary>
    private void ClearLists(bool clearData = false)
    {
        characterScrollableList.DisposeList(clearData);
        talismanScrollableList.DisposeList(clearData);
    }

    /// <summary>
    /// The scroll view's x position is read before the rebuild and passed to ScrollCurrentList
    /// afterwards, which adds it to the new position. Example: a saved x of -300 moves a rebuilt
    /// view at 0 to -300.
    /// </summary>
    public void ReloadCurrentList(bool keepListOffset = true)
    {
        float currentOffset= 0f;
        if (keepListOffset && CurrentList != null)
            currentOffset = CurrentList.gameObject.GetComponentInChildren<UIScrollView>().transform.localPosition.x;

        DisplayList(CurrentListType, true);

        if (keepListOffset)
            ScrollCurrentList(currentOffset);
    }

    public void ScrollCurrentList(float offsetX)
    {
        // A zero offset is treated as nothing to do, as is the absence of a current list.
        if (offsetX == 0f || CurrentList == null)
            return;

        // The offset is added to the current local x rather than assigned, so calling this twice
        // moves the view twice.
        var scrollView = CurrentList.gameObject.GetComponentInChildren<UIScrollView>();
        if (scrollView != null)
        {
            var scrollPos = scrollView.transform.localPosition;
            scrollPos.x += offsetX;
            scrollView.transform.localPosition = scrollPos;
        }
    }

    private void DisableLists()
    {
        characterScrollableList.gameObject.SafeSetActive(false);
        talismanScrollableList.gameObject.SafeSetActive(false);
    }

    /// <summary>
    /// All lists are hidden first; for a type other than the two known ones, both stay hidden.
    /// </summary>
    private void EnableList(InventoryItemsScrollableList.ListElementType type)
    {
        DisableLists();

        switch (type)
        {
            case InventoryItemsScrollableList.ListElementType.CHARACTER:
                CharacterListObject.SafeSetActive(true);
                break;

            case InventoryItemsScrollableList.ListElementType.TALISMAN:
                TalismanListObject.SafeSetActive(true);
                break;
        }
    }

    /// <summary>
    /// Sorts the models, configures the widget from stored sort states on initial setup, then loads
    /// the list; the callback gives cell 0 the move-to-center grid flag and every other cell the
    /// normal one.
    /// </summary>
    private void DisplayCharactersList(bool isSetup)
    {
        SortCharacterData();

        if (isSetup)
        {
            var charOrder = Singleton<SortingManager>.Instance.GetOrCreateSortingParams(InventoryScreen.Payload.playerType).charSortStates;
            listMenuWidget.Configure<PlayerCharacterViewModel>(charOrder);
        }
        characterScrollableList.elementType = InventoryItemsScrollableList.ListElementType.CHARACTER;
        characterScrollableList.LoadList(characterListElements, (int cellIndex) => { return (cellIndex == 0) ? InventoryItemsScrollableList.gridPosMoveToCtrFlag : InventoryItemsScrollableList.gridPosNormal; }, null, null, false);
        characterScrollableList.gameObject.SafeSetActive(true);
        // When the screen has no selected character, a click on the first element is simulated so
        // the screen ends up with a selection.
        if (InventoryScreen.CurrentSelectedChar == null)
            characterScrollableList.OnItemClick(characterScrollableList.GetFirstElement() as SelectableItemsScrollableList.SelectableListElement);
        // Set showList to true after load is done
        characterListDisplayed = true;
    }

    /// <summary>
    /// Any other type deselects nothing.
    /// </summary>
    public void DeselectItemsFromList(InventoryItemsScrollableList.ListElementType listType)
    {
        if (listType == InventoryItemsScrollableList.ListElementType.CHARACTER)
        {
            characterScrollableList.RemoveAllSelectedElements();
        }
        else if (listType == InventoryItemsScrollableList.ListElementType.TALISMAN)
        {
            talismanScrollableList.RemoveAllSelectedElements();
        }
    }

    #region Sort Data

    /// <summary>
    /// The chain order is overflow ascending first, then rep descending for remote inspection only,
    /// then either the user's active sort buttons or a default chain, and finally name and id as
    /// fallbacks.
    /// </summary>
    private void SortCharacterData()
    {
        charSortFuncs.Clear();

        //Overflow character on top
        charSortFuncs.Add(PlayerCharacterViewModel.OverflowSorterAsc);

        if (!InventoryScreen.isLocalInspect)
            charSortFuncs.Add(PlayerCharacterViewModel.RepCharacterDesc);

        //Add Normal character sorting
        var states = Singleton<SortingManager>.Instance.GetOrCreateSortingParams(InventoryScreen.Payload.playerType);
        // With sorting active, each stored state adds its ascending or descending comparer in the
        // order the collection enumerates, and disabled entries add none.
        if (listMenuWidget.IsSortActive)
        {
            foreach (var sortPair in states.charSortStates)
            {
                switch (sortPair.Value)
                {
                    case SortingDefinitions.SortingButtonState.DISABLED:
                        break;
                    case SortingDefinitions.SortingButtonState.ACTIVE_ASC:
                        charSortFuncs.Add(sortPair.Key.ascSortFunc);
                        break;
                    case SortingDefinitions.SortingButtonState.ACTIVE_DESC:
                        charSortFuncs.Add(sortPair.Key.descSortFunc);
                        break;                
                }
            }
        }
        else
        {
            // Default chain used while the widget's sort is inactive: agent ascending, then stars,
            // level and class.
            charSortFuncs.Add(PlayerCharacterViewModel.AgentSorterAsc);
            charSortFuncs.Add(ItemViewModel.StarsSorterDesc<PlayerCharacterViewModel>);
            charSortFuncs.Add(CharacterViewModel.LevelSorterDesc);
            charSortFuncs.Add(ItemViewModel.ClassSorterAsc);
        }

        //Add fallback sorting
        charSortFuncs.Add(ItemViewModel.NameSorterAsc);
        charSortFuncs.Add(CharacterViewModel.IdSorterAsc);

        //Sort with combined comparison
        characterListElements.Sort(CharacterSortFunc);
    }

    /// <summary>
    /// Unlike the character chain, overflow ordering applies only in the default branch, no rep
    /// comparer is added, and name is the only fallback.
    /// </summary>
    private void SortTalismanData()
    {
        talismanSortFuncs.Clear();

        // Add sorting
        var states = Singleton<SortingManager>.Instance.GetOrCreateSortingParams(InventoryScreen.Payload.playerType);
        if (listMenuWidget.IsSortActive)
        {
            foreach (var sortPair in states.talisimanSortStates)
            {
                switch (sortPair.Value)
                {
                    case SortingDefinitions.SortingButtonState.DISABLED:
                        break;
                    case SortingDefinitions.SortingButtonState.ACTIVE_ASC:
                        talismanSortFuncs.Add(sortPair.Key.ascSortFunc);
                        break;
                    case SortingDefinitions.SortingButtonState.ACTIVE_DESC:
                        talismanSortFuncs.Add(sortPair.Key.descSortFunc);
                        break;
                }
            }
        }
        else
        {
            //Overflow Talisman on top
            talismanSortFuncs.Add(PlayerTalismanViewModel.OverflowSorterAsc);

            talismanSortFuncs.Add(ItemViewModel.ClassSorterAsc);
            talismanSortFuncs.Add(PlayerTalismanViewModel.SetEffectSorter);
            talismanSortFuncs.Add(TalismanViewModel.StarsSorterDesc);
            talismanSortFuncs.Add(TalismanViewModel.LevelSorterDesc);
        }

        //Add fallback sorting
        talismanSortFuncs.Add(TalismanViewModel.NameSorterAsc);

        //Sort with combined comparison
        talismanListElements.Sort(TalismanSortFunc);
    }

    #endregion

    /// <summary>
    /// Activates the talisman object before loading its models, using the same cell-0 centering
    /// callback as the character list; no element is auto-selected here.
    /// </summary>
    private void DisplayTalismansList(bool isSetup)
    {
        SortTalismanData();

        if (isSetup)
        {
            var sortInfo = Singleton<SortingManager>.Instance.GetOrCreateSortingParams(InventoryScreen.Payload.playerType).talisimanSortStates;
            listMenuWidget.Configure<PlayerTalismanViewModel>(sortInfo);
        }
        TalismanListObject.SafeSetActive(true);
        talismanScrollableList.elementType = InventoryItemsScrollableList.ListElementType.TALISMAN;
        talismanScrollableList.LoadList(talismanListElements, (int cellIndex) => { return (cellIndex == 0) ? InventoryItemsScrollableList.gridPosMoveToCtrFlag : InventoryItemsScrollableList.gridPosNormal; }, null, null, false);
        talismanListDisplayed = true;
    }

    #region Load inventory data

    /// <summary>
    /// Slot count is the larger of the expanded sequence limit and the number of character
    /// providers. Example: a limit of 20 with 15 characters gives 15 models and 5 Empty slots; with
    /// 23 characters all 23 are added and no Empty slot; one Expand element follows unless the max
    /// slot limit is reached.
    /// </summary>
    private void LoadCharactersListData()
    {
        int maxOverflowItems = Mathf.Max(BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1L), InventoryScreen.CharacterDataProviders.Count); // Displaying used + unused slots (not overflown ones)
        bool isMaxExpaanded = BlackcombOnlineManager.Instance.Client.InventoryClient.IsMaxSlotLimitReached(1L);
        int totalInventoryElements = maxOverflowItems + (isMaxExpaanded ? 0 : 1); // Create + element if max has not been reached

        characterListElements.Clear();
        // Capacity only grows, so a shorter reload keeps the larger buffer.
        characterListElements.Capacity = Math.Max(totalInventoryElements, characterListElements.Capacity);
        for (int cpt = 0; cpt < maxOverflowItems; cpt++)
        {
            if (cpt < InventoryScreen.CharacterDataProviders.Count)
            {
                // A character without a tunable definition is logged but still turned into a view
                // model below.
                if (!InventoryScreen.CharacterTunableObjects.ContainsKey((int)InventoryScreen.CharacterDataProviders[cpt].ItemDef_Id))
                {
                    GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD892, ", 5776) + InventoryScreen.CharacterDataProviders[cpt].ItemDef_Id);
                }

                PlayerCharacterViewModel cmodel = new PlayerCharacterViewModel(InventoryScreen.CharacterDataProviders[cpt]);
                // Muted characters are skipped without an Empty element in their place, so the
                // list can be shorter than the slot count.
                if (!cmodel.Muted)
                {
                    characterListElements.Add(new CharacterListElement.CharacterListElementModel(cmodel, false));
                }
            }
            else
            {
                characterListElements.Add(new CharacterListElement.CharacterListElementModel(ExpandableListElement.ExpandableListElementModel.Type.Empty));
            }
        }

        if (!isMaxExpaanded)
            characterListElements.Add(new CharacterListElement.CharacterListElementModel(ExpandableListElement.ExpandableListElementModel.Type.Expand));

        characterDataLoaded = true;
    }

    /// <summary>
    /// Only remote characters with non-null data are added, with no Empty or Expand elements; the
    /// computed total serves only to size the capacity.
    /// </summary>
    private void LoadRemoteCharactersListData(long userId)
    {
        BlackcombRemotePlayer remotePlayer = BlackcombOnlineManager.Instance.Client.RemoteInspectClient.GetRemotePlayerWithId(userId);
        int maxOverflowItems = Mathf.Max(BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1L), remotePlayer.characters.Length); // Displaying used + unused slots (not overflown ones)
        bool isMaxExpaanded = BlackcombOnlineManager.Instance.Client.InventoryClient.IsMaxSlotLimitReached(1L);
        int totalInventoryElements = maxOverflowItems + (isMaxExpaanded ? 0 : 1); // Create + element if max has not been reached

        characterListElements.Clear();
        characterListElements.Capacity = Math.Max(totalInventoryElements, characterListElements.Capacity);

        foreach (var remoteChar in remotePlayer.characters)
        {
            if (remoteChar.characterData != null)
            {
                PlayerCharacterViewModel cmodel = new PlayerCharacterViewModel(remoteChar.characterData);
                characterListElements.Add(new CharacterListElement.CharacterListElementModel(cmodel, false));
            }
        }

        characterDataLoaded = true;
    }

    /// <summary>
    /// Keeps providers whose ItemSlot_Id is 1003 or 2002 and whose definition is not muted, then
    /// pads with Empty elements up to the sequence limit. Example: a limit of 30 with 12 kept
    /// talismans gives 18 Empty elements plus one Expand element, 31 in all, when the max is not
    /// reached.
    /// </summary>
    private void LoadTalismansListData()
    {
        int occupiedSlots = 0; //< Used while we fill the list with occupied slots
        int maxOverflowItems = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1003L); // Displaying used + unused slots (not overflown ones)
        bool isMaxExpaanded = BlackcombOnlineManager.Instance.Client.InventoryClient.IsMaxSlotLimitReached(1003L);
        int totalInventoryElements = maxOverflowItems + (isMaxExpaanded ? 0 : 1); // Create + element if max has not been reached

        talismanListElements.Clear();
        talismanListElements.Capacity = Math.Max(totalInventoryElements, talismanListElements.Capacity);
        for (int cpt = 0; cpt < InventoryScreen.TalimanDataProviders.Count; cpt++)
        {
            if ((InventoryScreen.TalimanDataProviders[cpt].ItemSlot_Id != 1003 && InventoryScreen.TalimanDataProviders[cpt].ItemSlot_Id != 2002))
            {
                continue;
            }

            // The definition is looked up by the provider's ItemDef_Id cast to int and cast to
            // SimTalismanDefinition.
            SimTalismanDefinition tdef = (SimTalismanDefinition)InventoryScreen.TalismanTunableObjects[(int)InventoryScreen.TalimanDataProviders[cpt].ItemDef_Id];
            if (tdef.muted)
            {
                continue;
            }

            PlayerTalismanViewModel tmodel = new PlayerTalismanViewModel(tdef, InventoryScreen.TalimanDataProviders[cpt]);
            bool isNew = false;
            // The talisman matching the talisman panel's selected unequipped talisman by instance
            // id is the one flagged as new.
            if (InventoryScreen.CharacterPanel.TalismanPanel.SelectedUnequippedTalisman != null)
            {
                isNew = tmodel.ItemInstanceId == InventoryScreen.CharacterPanel.TalismanPanel.SelectedUnequippedTalisman.ItemInstanceId;
            }
            talismanListElements.Add(new TalismanListElement.TalismanListElementModel(tmodel, true, isNew));
            occupiedSlots++;
        }

        // When kept talismans already reach or exceed the limit, the loop adds no Empty elements.
        for (int i = occupiedSlots; i < maxOverflowItems; i++)
        {
            talismanListElements.Add(new TalismanListElement.TalismanListElementModel(ExpandableListElement.ExpandableListElementModel.Type.Empty));
        }

        if (!isMaxExpaanded)
        {
            talismanListElements.Add(new TalismanListElement.TalismanListElementModel(ExpandableListElement.ExpandableListElementModel.Type.Expand));
        }

        talismanDataLoaded = true;
    }

    /// <summary>
    /// Adds every remote inventory talisman, none flagged as new, with no Empty or Expand elements.
    /// </summary>
    private void LoadRemoteTalismansListData(long userId)
    {
        int maxOverflowItems = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1003L); // Displaying used + unused slots (not overflown ones)
        bool isMaxExpaanded = BlackcombOnlineManager.Instance.Client.InventoryClient.IsMaxSlotLimitReached(1003L);
        int totalInventoryElements = maxOverflowItems + (isMaxExpaanded ? 0 : 1); // Create + element if max has not been reached

        talismanListElements.Clear();
        talismanListElements.Capacity = Math.Max(totalInventoryElements, talismanListElements.Capacity);

        BlackcombRemotePlayer remotePlayer = BlackcombOnlineManager.Instance.Client.RemoteInspectClient.GetRemotePlayerWithId(userId);
        foreach (var talismanData in remotePlayer.inventoryTalismans)
        {
            PlayerTalismanViewModel tmodel = new PlayerTalismanViewModel(talismanData);
            talismanListElements.Add(new TalismanListElement.TalismanListElementModel(tmodel, true, false));
        }

        talismanDataLoaded = true;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// These four methods forward subscriptions to the events of the underlying scrollable lists.
    /// </summary>
    public void AddCharacterSelectionListener(Action<PlayerCharacterViewModel> listener )
    {
        characterScrollableList.OnCharacterSelected += listener;
    }

    public void RemoveCharacterSelectionListener(Action<PlayerCharacterViewModel> listener)
    {
        characterScrollableList.OnCharacterSelected -= listener;
    }

    public void AddTalismanSelectionListener(Action<PlayerTalismanViewModel> listener)
    {
        talismanScrollableList.OnTalismanSelected += listener;
    }

    public void RemoveTalismanSelectionListener(Action<PlayerTalismanViewModel> listener)
    {
        talismanScrollableList.OnTalismanSelected -= listener;
    }

    #endregion

    #region Utilities
    /// <summary>
    /// Comparison used by List.Sort: the element models' own CompareTo orders them first, and only
    /// when that ties and x is a normal element do the character comparers run on the two view
    /// models. Null elements or a null comparer entry throw.
    /// </summary>
    public int CharacterSortFunc(CharacterListElement.CharacterListElementModel x, CharacterListElement.CharacterListElementModel y)
    {
        if (charSortFuncs == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD941, ", 5322));
        if (x == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD979, ", 6800));
        if (y == null) throw new Exception(AuthenticatePhotonClientResponse.StopAllConnections(",G?3.AD1009, ", 9220));

        int result = x.CompareTo(y);
        if (result==0 && x.IsNormal)
        {
            for (int i = 0; i < charSortFuncs.Count; i++)
            {
                if (charSortFuncs[i] == null)
                    throw new Exception("Character Func at index " + i + " does not exist. Count: " + charSortFuncs.Count);
                int sortResult = charSortFuncs[i](x.pCharModel, y.pCharModel);
                if (sortResult != 0)
                {
                    return sortResult;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Same scheme as CharacterSortFunc, without the null checks.
    /// </summary>
    public int TalismanSortFunc(TalismanListElement.TalismanListElementModel x, TalismanListElement.TalismanListElementModel y)
    {
        int result = x.CompareTo(y);
        if (result == 0 && x.IsNormal)
        {
            for (int i = 0; i < talismanSortFuncs.Count; i++)
            {
                int sortResult = talismanSortFuncs[i](x.pTalismanModel, y.pTalismanModel);
                if (sortResult != 0)
                {
                    return sortResult;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// A sort parameter change keeps the current type, so DisplayList saves the widget's state for
    /// that list and rebuilds and re-sorts it.
    /// </summary>
    private void OnDataSortChange()
    {
        DisplayList(CurrentListType, true);
    }

    #endregion

    #region RAGTAG Buttons
    /// <summary>
    /// Both button handlers only forward to the inventory screen.
    /// </summary>
    [RagTagButton("Sell_Btn")]
    public void OnSell()
    {
        InventoryScreen.OnSellButton();
    }

    [RagTagButton("Sacrifice_Btn")]
    public void OnSacrificeBtnClick()
    {
        InventoryScreen.OnSacrificeBtnClick();
    }
    #endregion

}
