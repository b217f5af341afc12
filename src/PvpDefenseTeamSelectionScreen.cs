/*
 * Drives the screen where the player picks a PvP defense team. On push it loads and sorts the
 * owned characters into a scrollable list, fills the team view from the model's assigned slots,
 * and reads the party cost limit from the player-rank growth curve at the player's level. The team
 * view and the list stay in step through events that are wired on entry and removed in OnDisable.
 * Team-deck tabs cache the shown team locally before switching. The back button sends a changed
 * team to the match manager and closes only after a successful reply, while the test button starts
 * a defense test with the current party.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalviNia;
using TalviNia.Tags;
using Lornetro;
using blackcomb.common.services.players;

public class PvpDefenseTeamSelectionScreen : UIScreen 
{
	/// <summary>
	/// Play styles chosen by the three AI buttons; CurrentAIType holds the selection and
	/// btnDictionary maps each style to its button.
	/// </summary>
	public enum AIType {
		Balanced,
		Defensive,
		Offensive
	}

	/// <summary>
	/// Starts as Balanced with an empty sort-function list, so CharacterSortFunc never meets a null
	/// list.
	/// </summary>
	public PvpDefenseTeamSelectionScreen()
	{
		currentAIType = AIType.Balanced;
        characterSortFuncs = new List<System.Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>>();
	}

    /// <summary>
    /// Its selection change is routed to ReplaceTeamDeck by InitTeamDeckTabs.
    /// </summary>
    [SerializeField] private TabsItems teamDeckTabs;

	[RagTag("Button - Balanced")]
	private UIButton balancedButton;

	[RagTag("Button - Defensive")]
	private UIButton defensiveButton;

	[RagTag("Button - Offensive")]
	private UIButton offensiveButton;

	[RagTag("CharacterScrollableList")]
	private PvpTeamSelectScrollableList characterScrollableList;

	[RagTag("ScrollableMenuWidget")]
	private ScrollableListMenuWidget listMenuWidget;

	[RagTag("PartyCost_Label")]
	private UILabel partyCostLabel;

	[RagTag("PvpTeamView")] 
	private PvpTeamView playerTeamView;
	public AIType CurrentAIType
	{
		get
		{
			return currentAIType;
		}
		// Assigning the current value does nothing. Otherwise every button gets the inactive
		// sprite, then the new one gets the active sprite. btnDictionary must already exist, since
		// ActivateButton looks the button up there.
		set
		{
			if (value == currentAIType) return;
			DeactivateAllButtons();
			ActivateButton (value);
			currentAIType = value;
		}
	}

	public PvpTeamView PlayerTeamView
	{
		get{ return playerTeamView;}
	}
	
	/// <summary>
	/// OnEnterScreen calls LoadCharactersData on its model before it reads the model's character
	/// list.
	/// </summary>
	public abstract class IModel 
	{
		public abstract void LoadCharactersData();
	}
	
	/// <summary>
	/// Recomputed from the team view by CheckAbilityToDefend.
	/// </summary>
	private int playerPartyCostCurrent;
	private int playerPartyCostAvailable; //the currently limit player party cost
	/// <summary>
	/// ReplaceTeamDeck files the shown team under this index before changing it.
	/// </summary>
	private int currentTeamDeckTab;
	
	private const string DEFENSE_TEAM_SELECTION_UIPOOL = "PvpDefenseTeamSelectionUIPool";
	private const string CHARACTER_PREFAB_NAME = "TeamSelectCharacterListElement";
    private const string FILLER_PREFAB_NAME = "FillerListElement";

	private PvpDefenseTeamSelectionModel model;
	/// <summary>
	/// OnBackButton compares the edited party against this team with != to decide whether the
	/// server needs an update.
	/// </summary>
	private BlackcombPartyDTO initialPartyDTO;

	// List of sorting parameters and a list of their applicable functions.
    // When the current sorting parameter state changes to ACTIVE_ASC or
    // ACTIVE_DESC, the corresponding asc/desc sorting function of the sorting
    // parameter (if any) will be added to our sort function list.
    private SortingParameter<PlayerCharacterViewModel>[] characterSortingParams;
    /// <summary>
    /// Filled by SortAndFilterCharacterData in the order CharacterSortFunc tries them.
    /// </summary>
    private List<System.Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>> characterSortFuncs;
 
	/// <summary>
	/// Sprite names swapped onto the AI buttons to mark the selected one.
	/// </summary>
	const string activeBtnSpriteName = "sl_graphic_blue_button2";
	const string inactiveBtnSpriteName = "sl_graphic_dock_hilight";
	

	/// <summary>
	/// Started from OnPush. The model must load before the list is built from it. The team-view
	/// events are wired before characters go into slots, so the list marks them as selected. The
	/// button dictionary is built here, before any AI button can change CurrentAIType.
	/// </summary>
	private IEnumerator OnEnterScreen()
	{
		// Shows the currency overlay only when none is registered under that name.
		if(ScreenManager.Instance.GetScreenOverlay("currency_overlay")==null)
		{
			ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
		}
		
		AppState.ChangeAppState(AppStates.PVP_GUARD);
        model = new PvpDefenseTeamSelectionModel();
		model.LoadCharactersData();
		
		initialPartyDTO = Singleton<APVPMatchManager>.Instance.DefenseTeam;
		
		LoadCharacterList(model.CharacterListElements, DEFENSE_TEAM_SELECTION_UIPOOL, CHARACTER_PREFAB_NAME, FILLER_PREFAB_NAME);
		
		playerTeamView.OnCharacterAdded += characterScrollableList.MarkAsSelected;
		playerTeamView.OnRemoval += characterScrollableList.UnMarkSelected;
		playerTeamView.OnRemoval += DeselectFromTeamViewHandler;
		// Clears the slots before the model's assigned characters are placed back into them.
		PlayerTeamView.Reset();

        InitTeamDeckTabs();
		
		// Keys are slot indices and values are the characters for those slots.
		foreach(KeyValuePair<int, PlayerCharacterViewModel> slotModel in model.AssignedCharacters)
		{
			PlayerTeamView.AddPlayerCharacterToSlot(slotModel.Value, slotModel.Key);
		}

		InitializeBtnDictionary();

		BlackcombPlayerDTO player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
		Dictionary<int,Lornetro.SimTunableObject> playerRankObjs = GameLoader.DataManager.GetAllTunableObjectsOfType(Lornetro.SimDataTypes.PlayerRankData);
		Lornetro.SimGrowthCurveDefinition playerRank = playerRankObjs[(int)Lornetro.PlayerRankData.Player_Level] as Lornetro.SimGrowthCurveDefinition;

		playerPartyCostCurrent = 0;
		// The curve is indexed from zero while levels start at one, so a level 5 player gets the
		// limit stored at Data[4].
		playerPartyCostAvailable = playerRank.Data[(int)(player.level-1)];
		// All setup above runs on the coroutine's first step, and the coroutine ends on the next
		// frame.
		yield return null;
	}

    /// <summary>
    /// Each tab name is localized from TeamSelection_TeamName combined with the one-based tab
    /// number. The tab stored as the player's default is preselected.
    /// </summary>
    private void InitTeamDeckTabs()
    {
        List<string> teamDeckTabNames = new List<string>();
        for (int i = 0; i < GlobalVars.TeamDeckCount; i++)
        {
            teamDeckTabNames.Add(LocManager.Instance.GetLocString(LocStrings.TeamSelection_TeamName + (i + 1)));
        }

        int defaultTeamDeckTab = Singleton<TeamDecksManager>.Instance.GetDefaultTeamDeckTab(PlayerDTO.GetLocalPlayerId());
        currentTeamDeckTab = defaultTeamDeckTab;

        teamDeckTabs.onChangeSelectedIndex += ReplaceTeamDeck;
        teamDeckTabs.SetItems(teamDeckTabNames, defaultTeamDeckTab);
    }

    /// <summary>
    /// Saves the shown team under the old tab index before switching. Swapping the first two steps
    /// would file it under the new tab. The new tab is then stored as the default, and the team
    /// view loads that tab's deck.
    /// </summary>
    private void ReplaceTeamDeck(int tab)
    {
        long[] pvpTeam = playerTeamView.GetCharacterInstanceIds();
        Singleton<TeamDecksManager>.Instance.UpdateLocalCachedTeamDeck(PlayerDTO.GetLocalPlayerId(), currentTeamDeckTab, pvpTeam);
        currentTeamDeckTab = tab;

        Singleton<TeamDecksManager>.Instance.UpdateLocalCachedDefaultTeamDeckTab(PlayerDTO.GetLocalPlayerId(), currentTeamDeckTab);

        playerTeamView.ReplaceTeamDeck(tab);
    }
	
	/// <summary>
	/// Keeps the list in step when a character leaves the team view.
	/// </summary>
	void DeselectFromTeamViewHandler(PlayerCharacterViewModel pcvm)
	{
		characterScrollableList.DeselectElement(pcvm);
	}
	

    public override void OnPush()
    {
        base.OnPush();
        // Setup runs again on every push, because OnEnterScreen is started here.
        StartCoroutine(OnEnterScreen());
    }

    public override void OnPop()
    {
        base.OnPop();
    }

	public override void OnReturn(UIScreen fromScreen)
	{  
		base.OnReturn(fromScreen);
	}

	/// <summary>
	/// While enabled, the screen can be looked up through the service locator and it listens for
	/// sort parameter changes.
	/// </summary>
	void OnEnable() {
		BlackcombServiceLocator.Register<PvpDefenseTeamSelectionScreen>(this);
		
		listMenuWidget.OnParameterChange += OnDataSortChange;
	}

	/// <summary>
	/// Undoes the subscriptions made in OnEnterScreen and OnEnable.
	/// </summary>
	void OnDisable() {
		BlackcombServiceLocator.Unregister<PvpDefenseTeamSelectionScreen>();
		playerTeamView.OnRemoval -= DeselectFromTeamViewHandler;
		playerTeamView.OnCharacterAdded -= characterScrollableList.MarkAsSelected;
		playerTeamView.OnRemoval -= characterScrollableList.UnMarkSelected;

		// Only the sort listener is null-checked. The team-view lines above expect playerTeamView
		// and characterScrollableList to exist.
		if (listMenuWidget != null) {
			listMenuWidget.OnParameterChange -= OnDataSortChange;
		}
	}
	
	private void Update()
	{
		if(!enabled || IsTransitioning) { return; }
		
		// Escape acts as the back button only when input is enabled, the screen is on top and the
		// tutorial manager does not take the back press itself.
		if(ScreenManager.Instance.InputEnabled && Input.GetKeyDown(KeyCode.Escape) && IsOnTop == true && BlackcombServiceLocator.Get<BlackcombTutorialManager>().TryHandleBackButton()==false)
		{
			OnBackButton();
		}
	}
	
	/// <summary>
	/// Recomputes the cost of the current team, updates the cost label through
	/// TeamSelectionScreen's helper and passes the result to the model.
	/// </summary>
	public void CheckAbilityToDefend()
	{
		playerPartyCostCurrent = 0;
		playerPartyCostCurrent = model.GetPartyCost(playerTeamView);
		TeamSelectionScreen.UpdatePartyCost(playerPartyCostCurrent, playerPartyCostAvailable, partyCostLabel);
		model.CheckAbilityToDefend(HasPartyCost());		
	}
	
	/// <summary>
	/// True if any slot that is showing a character holds one of agent type EDDIE; empty slots are
	/// skipped.
	/// </summary>
	private bool HasEddie()
	{
		bool retval = false;
		foreach(PvpTeamSlot pvptSlot in playerTeamView.TeamSlots ){
				if (pvptSlot.IsDisplayingChar)
				{
					if (pvptSlot.PlayerCharacterModel.AgentType == AgentTypes.EDDIE){
						retval = true;
					}
				}
		}

		return retval;
	}

	private bool HasPartyCost()
	{
		return true;
	}
	
	[RagTagButton("Back_Btn")]
	public void OnBackButton()
	{
		// Leaving needs an EDDIE in the team; otherwise a popup explains this and the screen stays
		// open.
		if(!HasEddie())
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(LocStrings.Tutorial_Title_Info
			                                                          , LocStrings.PVP_Defense_No_Eddie
			                                                          , null, false, false);
		}
		else if(!HasPartyCost())
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(LocStrings.Tutorial_Title_Info
			                                                          , LocStrings.PVP_Defense_Party_Cost
			                                                          , null, false, false);
		}
		else{
			
			BlackcombPartyDTO partyDTO = GetLocalTeamParty();
			bool isTutorialComplete = BlackcombServiceLocator.Get<BlackcombTutorialManager>().IsTutorialCompleted(APVPVars.APVPTutorialNumber);
			// An incomplete PvP tutorial forces a server update even when the team matches the one
			// loaded on entry. The screen then closes from OnConfirmServerResponse.
			if(partyDTO != initialPartyDTO || !isTutorialComplete)
			{
				ShowLoading(true);
                long[] pvpTeam = playerTeamView.GetCharacterInstanceIds();
                Singleton<TeamDecksManager>.Instance.UpdateLocalCachedTeamDeck(PlayerDTO.GetLocalPlayerId(), currentTeamDeckTab, pvpTeam);
				Singleton<APVPMatchManager>.Instance.UpdateDefenseTeam(partyDTO, ()=>OnConfirmServerResponse(true), ()=>OnConfirmServerResponse(false));
			}
			else // no change in team or tutorial
			{
					// The test team is reset on this path and on a successful server reply before
					// closing.
					APVPMatchManager.Instance.ResetTestTeam();
					Close();
			}
		}
	}
	
	/// <summary>
	/// Pops this screen and opens the PvP screen on its Defense tab if that screen is not already
	/// on the stack.
	/// </summary>
	private void Close()
	{
		ScreenManager.Instance.PopScreen<PvpDefenseTeamSelectionScreen>();
		
		if(ScreenManager.Instance.StackContains<PvpScreen>() == false)
		{
			ScreenManager.Instance.PushScreen<PvpScreen>().SetTab(PvpScreen.Tabs.Defense);
		}
	}

	[RagTagButton("Test_Btn")]
	public void OnTestDefenseButton()
	{
		// Runs the same checks as the back button, with test-specific messages.
		if(!HasEddie())
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(LocStrings.Tutorial_Title_Info
			                                                          , LocStrings.PVP_Defense_Test_No_Eddie
			                                                          , null, false, false);
		}
		else if(!HasPartyCost())
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(LocStrings.Tutorial_Title_Info
			                                                          , LocStrings.PVP_Defense_Test_Party_Cost
			                                                          , null, false, false);
		}
		else
		{
            // The team and its tab are cached as the default before the test starts with the
            // current party.
            long[] pvpTeam = playerTeamView.GetCharacterInstanceIds();
            Singleton<TeamDecksManager>.Instance.UpdateLocalCachedTeamDeck(PlayerDTO.GetLocalPlayerId(), currentTeamDeckTab, pvpTeam);
            Singleton<TeamDecksManager>.Instance.UpdateLocalCachedDefaultTeamDeckTab(PlayerDTO.GetLocalPlayerId(), currentTeamDeckTab);

			Singleton<APVPMatchManager>.Instance.StartDefenseTest(GetLocalTeamParty());
		}
	}
	
	/// <summary>
	/// Loading is hidden on both outcomes, so input comes back. On failure the screen stays open
	/// behind an error popup.
	/// </summary>
	private void OnConfirmServerResponse(bool success)
	{
		if (success)
		{
			ShowLoading(false);
			APVPMatchManager.Instance.ResetTestTeam(); //make sure attacker team is not polluted
			Close();
		}
		else
		{
			ShowLoading(false);
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(LocStrings.Tutorial_Title_Info
			                                                          , LocStrings.PVP_Defense_Team_Server_Error
			                                                          , null, false, false);
		}
	}
	
	/// <summary>
	/// Input stays disabled while the overlay shows, so each call with true needs a matching call
	/// with false.
	/// </summary>
	private void ShowLoading(bool show = true)
	{
		if (show)
		{
			ScreenManager.Instance.DisableInput();
			ScreenManager.Instance.ShowScreenOverlay<LoadingScreen>();
		}
		else
		{
			ScreenManager.Instance.EnableInput();
			ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
		}
	}
	
	private BlackcombPartyDTO GetLocalTeamParty()
	{
		// Builds the party DTO from the team view's slot sequence.
		return( InventoryTools.GetPartyDTO(PlayerTeamView.GetTeamSlotSeq()) );
	}
	
	[RagTagButton("Button - Balanced")]
	public void OnBalancedButton() 
	{
		CurrentAIType = AIType.Balanced;
	}
	
	[RagTagButton("Button - Defensive")]
	public void OnDefensiveButton() 
	{
		CurrentAIType = AIType.Defensive;
	}
	
	[RagTagButton("Button - Offensive")]
	public void OnOffensiveButton() 
	{
		CurrentAIType = AIType.Offensive;
	}

    Dictionary<AIType, UIButton> btnDictionary;
    AIType currentAIType;

	/// <summary>
	/// Maps each AIType to its button for ActivateButton and must run before CurrentAIType changes.
	/// </summary>
	void InitializeBtnDictionary()
	{
		btnDictionary = new Dictionary<AIType, UIButton> ();
		btnDictionary.Add (AIType.Balanced, balancedButton);
		btnDictionary.Add (AIType.Defensive, defensiveButton);
		btnDictionary.Add (AIType.Offensive, offensiveButton);		
	}
	
	void ActivateButton (AIType type)
	{
		// Activate Current Button
		btnDictionary[type].normalSprite = activeBtnSpriteName;
	}
	
	void DeactivateAllButtons ()
	{
		// Default Inactive Buttons
		balancedButton.normalSprite = inactiveBtnSpriteName;
		defensiveButton.normalSprite = inactiveBtnSpriteName;
		offensiveButton.normalSprite = inactiveBtnSpriteName;
	}

    // Used for sorting list of characters using the sorting parameters
    // currently selected in the list menu widget.
    public int CharacterSortFunc(CharacterListElement.CharacterListElementModel x, 
                                 CharacterListElement.CharacterListElementModel y)
    {
        // Throws on a null list, element or function, so the sort does not continue with bad data.
        if (characterSortFuncs == null)
        {
            throw new System.Exception("Sorting function list is null");
        }

        if (x == null)
        {
            throw new System.Exception("First character for sorting is null");
        }

        if (y == null)
        {
            throw new System.Exception("Second character for sorting is null");
        }

        // Tries the functions in list order and returns the first nonzero result, so later ones
        // only break ties. With agent ascending, stars descending and name ascending, two
        // characters of the same agent with 4 and 5 stars return the stars result, and their names
        // are never compared. 0 means every function tied.
        for (int i = 0; i < characterSortFuncs.Count; ++i)
        {
            if (characterSortFuncs[i] == null)
            {
                throw new System.Exception("Sorting function is null: " + i + "/" + characterSortFuncs.Count);
            }

            int ret = characterSortFuncs[i](x.pCharModel, y.pCharModel);
            if (ret != 0)
            {
                return ret;
            }
        }

        return 0;
    }
    
    private void SortAndFilterCharacterData()
    {
        // Rebuilt from scratch each time, so functions from earlier sort settings don't remain.
        characterSortFuncs.Clear();

        // Store all sorting functions specified by the sorting parameters in
        // our sorting function list. Remember the order in which our sorting
        // parameters are arranged, as this corresponds to the order in which
        // the sorting functions will be applied.
        
        if (listMenuWidget.IsSortActive) {
	        // Each parameter adds its ascending or descending function according to its button
	        // state, in parameter order. Disabled parameters add nothing.
	        for (int i = 0; i < characterSortingParams.Length; ++i)
	        {
	            SortingDefinitions.SortingButtonState state = listMenuWidget.GetState(characterSortingParams[i].sortingValue);
	            switch (state)
	            {
	                case SortingDefinitions.SortingButtonState.DISABLED:
	                    break;
	                case SortingDefinitions.SortingButtonState.ACTIVE_ASC:
		                characterSortFuncs.Add(characterSortingParams[i].ascSortFunc);
		                break;
	                case SortingDefinitions.SortingButtonState.ACTIVE_DESC:
		                characterSortFuncs.Add(characterSortingParams[i].descSortFunc);
		                break;
	            }
	        }
        } else {
	    	// Without an active sort, characters are ordered by agent ascending, then stars
	    	// descending.
	    	characterSortFuncs.Add(PlayerCharacterViewModel.AgentSorterAsc);
	    	characterSortFuncs.Add(ItemViewModel.StarsSorterDesc<PlayerCharacterViewModel>);
        }
        
        // Don't forget to add the sorting function for names, but make sure
        // this is applied after all the other sorting functions because we
        // want to sort by name at the very, very end.
        characterSortFuncs.Add(ItemViewModel.NameSorterAsc<PlayerCharacterViewModel>);

        // Sorts the model's list in place with the rebuilt function list.
        model.CharacterListElements.Sort(CharacterSortFunc);
    }
    
    private void OnDataSortChange() {
	    // Any sort change reloads the whole list in the new order.
	    LoadCharacterList(model.CharacterListElements, DEFENSE_TEAM_SELECTION_UIPOOL, CHARACTER_PREFAB_NAME, FILLER_PREFAB_NAME);
    }

    private void LoadCharacterList(List<CharacterListElement.CharacterListElementModel> listData, 
                                   string poolName, string prefabName, string fillerPrefabName)
    {
        // Sorting parameters are fetched and given to the menu widget only on the first load;
        // later loads reuse them.
        if (characterSortingParams == null)
        {
            characterSortingParams = PlayerCharacterViewModel.GetSortingParameters();

            // Provide the list of sorting parameters to our list menu widget. We will need to do this AFTER we instantiate our sorting
            // params.
            listMenuWidget.Configure(characterSortingParams);
        }

        SortAndFilterCharacterData();

        listData.Sort(CharacterSortFunc);
	        
        // Old list elements are disposed before the sorted data is loaded.
        characterScrollableList.DisposeList(false);
        characterScrollableList.LoadList(listData, poolName, prefabName, fillerPrefabName, false);
    }
}
