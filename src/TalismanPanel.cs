/*
 * Drives the inventory screen's talisman section for one character: a row of talisman slots, two
 * info panels (equipped and unequipped talisman) and a set-effect panel. Configure must run first;
 * it stores the character model, fills each slot from that character's talisman data and computes
 * set effects. Slot clicks select a slot and open the talisman list. The list reports picks back
 * through a listener registered in OnEnable. Equip, swap, remove, power-up and evolve requests
 * then go to the online inventory client or to pushed screens, and most of them end in
 * GoBackToCharacters, which returns the screen to the character list.
 */
using UnityEngine;
using System.Collections.Generic;
using Lornetro.Events;
using Lornetro;
using blackcomb.common;
using LornetroOnlineManager = BlackcombOnlineManager;
using LornetroServiceLocator = BlackcombServiceLocator;
using LornetroTutorialManager = BlackcombTutorialManager;
using TalviNia;
using TalviNia.Tags;

public class TalismanPanel : InventoryBasePanel
{

	/// <summary>
	/// Ordered slot views; index i matches slot id 101+i and the affinity of slot number i+1, as
	/// set in Configure.
	/// </summary>
	[SerializeField] List<TalismanSlot> talismanSlots;
	private InventoryScreen inventoryScreen;
	public List<TalismanSlot> TalismanSlots
	{
		get
		{
			return this.talismanSlots;
		}
	}

	/// <summary>
	/// Resolved from the service locator on first read and cached; later reads reuse the cached
	/// screen.
	/// </summary>
	public InventoryScreen InventoryScreen
	{
		get
		{
			if(inventoryScreen == null)
			{
				inventoryScreen = ServiceLocator.Get<InventoryScreen>();
			}
			
			return inventoryScreen;
		}
	}
	/// <summary>
	/// Set by Configure; IsSlotAvailable, equip and swap read it, so they need Configure to have
	/// run.
	/// </summary>
	private PlayerCharacterViewModel pModel;
	/// <summary>
	/// The slot last selected by a click; locked slots never become current, and deselecting leaves
	/// the reference in place.
	/// </summary>
	public TalismanSlot CurrentTalismanSlot { get; private set; }
	
	[RagTag("EquippedTalismanInfoPanel")]
	private TalismanInfoPanel equippedTalismanPanel;
	[RagTag("UnEquippedTalismanInfoPanel")]
	private TalismanInfoPanel unEquippedTalismanPanel;
	[RagTag("TalismanEffectPanel")]
	private TalismanEffectPanel talismanEffectPanel;
	[RagTag("TalismanBG")]
	private UITexture panelBGTexture;
	/// <summary>
	/// True from Configure until the next slot click, so that first click always reloads the
	/// talisman list; the no-talisman early return in OnClickTalismanSlot leaves it true.
	/// </summary>
	private bool justLoaded;

	/// <summary>
	/// Whatever model the unequipped info panel shows, which may be null before any pick from the
	/// list.
	/// </summary>
	public PlayerTalismanViewModel SelectedUnequippedTalisman
	{
		get
		{
			return unEquippedTalismanPanel.TalismanViewModel;
		}
	}
	
	/// <summary>
	/// Local inspection reads the character's own item data; otherwise the data comes from the
	/// remote tools for the inspected user. The dictionary is expected to hold keys 101 up to 100
	/// plus the slot count, because the indexer below throws on a missing key.
	/// </summary>
	public void Configure(PlayerCharacterViewModel pModel)
	{
		this.pModel = pModel;
		Dictionary<long,IItemDataProvider> talismansData;
		if(this.InventoryScreen.isLocalInspect)
		{
			talismansData = InventoryTools.GetAllTalismansForCharacter(pModel.ItemDataProvider);
		}
		else
		{
			talismansData = RemoteInventoryTools.GetAllTalismansForCharacter(this.InventoryScreen.Payload.userId,pModel.ItemInstanceId);
		}

		
		// For slot i the key is 101+i, so i=0 reads key 101. A filled entry gets a view model, and
		// the definition is looked up by its item definition id. An empty entry becomes AVAILABLE
		// or LOCKED by star level.
		for(int i=0;i<talismanSlots.Count;i++)
		{
			if(talismansData[(long)(101+i)]!=null)
			{
				// The cast with as yields null when the tunable object is not a talisman
				// definition.
				SimTalismanDefinition itemDef = this.InventoryScreen.TalismanTunableObjects[(int)talismansData[(long)(101+i)].ItemDef_Id] as SimTalismanDefinition;
				PlayerTalismanViewModel pTalismanModel = new PlayerTalismanViewModel(itemDef,talismansData[(long)(101+i)]);
				talismanSlots[i].Configure(pTalismanModel,OnClickTalismanSlot);
			}
			else
			{
				if(IsSlotAvailable(i))
				{
					talismanSlots[i].Reset(TalismanSlot.State.AVAILABLE,OnClickTalismanSlot);
				}
				else
				{
					talismanSlots[i].Reset(TalismanSlot.State.LOCKED,OnClickTalismanSlot);
				}
			}
			// Slot i=2 receives the affinity of slot number 3 and slot id 103.
			talismanSlots[i].SetAffinityAndSlot(pModel.AffinityTypeForSlot(i+1),(100+1+i));
		}
		// Set effects are rebuilt only after every slot has its final state.
		justLoaded = true;
		UpdateTalismanSetEffects();
	}

	
	/// <summary>
	/// Star level n unlocks the first n+1 slots: level 1 allows indices 0 and 1, level 5 allows
	/// indices 0 through 5. Any level outside 1 to 5 leaves every slot locked.
	/// </summary>
	private bool IsSlotAvailable(int index)
	{
		bool slotAvailable = false;
		switch(pModel.StarLevel)
		{
		case 1: 
			slotAvailable = index < 2;
			break;
		case 2:
			slotAvailable = index < 3;
			break;
		case 3:
			slotAvailable = index < 4;
			break;
		case 4:
			slotAvailable = index < 5;
			break;
		case 5:
			slotAvailable = index < 6;
			break;
		}
		return slotAvailable;
	}
	
    /// <summary>
    /// The previous selection is cleared before anything else, so an early return still leaves no
    /// slot highlighted.
    /// </summary>
    public void OnClickTalismanSlot(TalismanSlot talismanSlot)
    {
        if(CurrentTalismanSlot != null)
        {
            CurrentTalismanSlot.SetSelected( false );
        }

		// An empty slot with no unassigned talismans shows a popup and stays unselected.
		if(talismanSlot.SlotState == TalismanSlot.State.AVAILABLE && this.InventoryScreen.UnassignedTalismanCount() == 0)
		{
			DisplayNoTalismansPopUp();
			return;
		}

		if(talismanSlot.SlotState != TalismanSlot.State.LOCKED)
		{
        	CurrentTalismanSlot = talismanSlot;
        	CurrentTalismanSlot.SetSelected( true );
		}

        switch(talismanSlot.SlotState)
        {
			case TalismanSlot.State.AVAILABLE:
				// Sorting by the slot's affinity happens before DisplayList, so the list opens
				// ordered for this slot.
				Singleton<SortingManager>.Instance.SetPriority(UIConstants.AssetItemType.TALISMAN, talismanSlot.slotAffinityType);
                this.InventoryScreen.DisplayList(InventoryItemsScrollableList.ListElementType.TALISMAN, this.ShouldReloadTalismanList(talismanSlot), false);
                if(equippedTalismanPanel.gameObject.activeSelf)
                {
                    equippedTalismanPanel.gameObject.SetActive( false );
                }
                if(unEquippedTalismanPanel.gameObject.activeSelf && unEquippedTalismanPanel.TalismanViewModel != null)
                {
                    unEquippedTalismanPanel.Configure( unEquippedTalismanPanel.TalismanViewModel, this );
                }
                break;
	            case TalismanSlot.State.LOCKED:
					
	                 if(this.InventoryScreen.isLocalInspect) {
						DisplayLockedPopUp(talismanSlot);
					}

	                break;
	            // In UpdateTalismanSetEffects, UNAVAILABLE slots are the ones counted as holding a
	            // talisman, so this case opens the equipped info panel for the slot's model.
	            case TalismanSlot.State.UNAVAILABLE:
					Singleton<SortingManager>.Instance.SetPriority(UIConstants.AssetItemType.TALISMAN, talismanSlot.slotAffinityType);
                    this.InventoryScreen.DisplayList(InventoryItemsScrollableList.ListElementType.TALISMAN, this.ShouldReloadTalismanList(talismanSlot), false);
	                equippedTalismanPanel.Configure( talismanSlot.TalismanModel, this, delegate() {
						DeselectItemsFromList();
						GoBackToCharacters();
					});
	                if(unEquippedTalismanPanel.gameObject.activeSelf && unEquippedTalismanPanel.TalismanViewModel != null)
	                {
	                    unEquippedTalismanPanel.Configure( unEquippedTalismanPanel.TalismanViewModel, this );
	                }
	                break;
        }
		justLoaded = false;
    }

	/// <summary>
	/// A reload happens when the talisman list is not showing, when Configure ran since the last
	/// click, or when the sorting affinity changed. Otherwise the list already on screen is kept.
	/// </summary>
	private bool ShouldReloadTalismanList(TalismanSlot talismanSlot)
	{
		return !this.InventoryScreen.ListManager.TalismanListDisplayed || 
							this.justLoaded || 
							Singleton<SortingManager>.Instance.IsPriorityAffinityChanged(UIConstants.AssetItemType.TALISMAN, talismanSlot.slotAffinityType); 
	}

    /// <summary>
    /// The popup names the slot's unlock tier by substituting it into the localized unlock message.
    /// </summary>
    private void DisplayLockedPopUp(TalismanSlot tSlot)
    {
        GenericPopupThree levelUpPopUp = ScreenManager.Instance.PushScreen<GenericPopupThree>();
        levelUpPopUp.FillTemp(LocManager.Instance.GetLocString(StringTable.TALISMAN_SLOT_LOCKED), 
                                  LocManager.Instance.GetSubstitutedLocString(StringTable.TALISMAN_SLOT_LOCKED_UNLOCK_TIER,
	                                                         new string[]{StringTable.TALISMAN_TIER},
	                                                         new object[]{tSlot.UnlockTier}, true), 
		                           true, LocManager.Instance.GetLocString(StringTable.CLOSE), null,false);
    }

	/// <summary>
	/// Local inspection tells the player how to get talismans. Inspecting another user says that
	/// user has none, with their username inserted.
	/// </summary>
	private void DisplayNoTalismansPopUp()
	{	
		if(InventoryScreen.isLocalInspect) {
			GenericPopupThree levelUpPopUp = ScreenManager.Instance.PushScreen<GenericPopupThree>();
			levelUpPopUp.FillTemp(LocManager.Instance.GetLocString(StringTable.INCREASE_TALISMAN_LEVEL), 
									LocManager.Instance.GetLocString(StringTable.APPRAISE_TO_BE_EQUIPPED), 
									true, LocManager.Instance.GetLocString(StringTable.GOT_IT), 
									null,false);
		}
		else {
			GenericPopupThree levelUpPopUp = ScreenManager.Instance.PushScreen<GenericPopupThree>();
			levelUpPopUp.FillTemp(LocManager.Instance.GetLocString(StringTable.NO_TALISMANS_FOUND).ToUpper(), 
									LocManager.Instance.GetSubstitutedLocString(StringTable.ARTIFACT_COLLECTION_NONE,
													new string[]{StringTable.PLAYER_NAME},
													new object[]{InventoryScreen.Payload.userInfo.username}, true), 
									true, LocManager.Instance.GetLocString(StringTable.CLOSE), 
									null,false);
		}
	}

	/// <summary>
	/// Called through the list listener when a talisman is picked. It fills the unequipped panel
	/// and reports the view to the tutorial and the event bus.
	/// </summary>
	public void OnSelectTalismanFromList(PlayerTalismanViewModel talismanModel)
	{	
		unEquippedTalismanPanel.Configure(talismanModel, this, GoBackToCharacters);
		LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("TALISMAN_VIEW", string.Empty);
		Singleton<EventBus>.Instance.Send<TalismanEvent>(new TalismanViewedEvent(talismanModel.ItemDTO));
	}

	/// <summary>
	/// Selections in the list are dropped only when nothing was equipped.
	/// </summary>
	public void OnCloseTalismanPanel(bool equipped)
	{
		if(!equipped)
		{
			DeselectItemsFromList();
		}
		GoBackToCharacters();
	}

	/// <summary>
	/// Paired with OnDisable so the same handler is not left registered on the list manager after
	/// this panel is hidden.
	/// </summary>
	public void OnEnable()
	{
		if(this.InventoryScreen.ListManager != null)
		{
			this.InventoryScreen.ListManager.AddTalismanSelectionListener(OnSelectTalismanFromList);
		}
	}

	/// <summary>
	/// Refreshing the character panel's talisman notification here keeps it in step with equips
	/// made while this panel was open.
	/// </summary>
	public void OnDisable()
	{
		if(this.InventoryScreen != null)
		{
			if(this.InventoryScreen.ListManager != null)
			{
				this.InventoryScreen.ListManager.RemoveTalismanSelectionListener(OnSelectTalismanFromList);
			}
			if(this.InventoryScreen.CharacterPanel != null)
			{
				this.InventoryScreen.CharacterPanel.UpdateTalismanNotification();
			}
		}
	}
    
    /// <summary>
    /// An equip needs an empty current slot and either matching affinity or a free slot. It sends
    /// the request, shows the talisman in the slot, raises tutorial and bus events, reloads the
    /// list and leaves to the character list.
    /// </summary>
    public void OnEquipTalisman(PlayerTalismanViewModel talismanModel)
    {
        if( CurrentTalismanSlot.SlotState == TalismanSlot.State.AVAILABLE &&
            (talismanModel.Affinity == CurrentTalismanSlot.slotAffinityType ||
			CurrentTalismanSlot.slotAffinityType == SimItemAffinityTypes.FreeSlot))
        {
            LornetroOnlineManager.Instance.Client.InventoryClient.EquipTalisman( pModel.ItemInstanceId, talismanModel.ItemInstanceId, CurrentTalismanSlot.SlotId);
            CurrentTalismanSlot.Configure( talismanModel, OnClickTalismanSlot );
            LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("TALISMAN_EQUIP", string.Empty);
            Singleton<EventBus>.Instance.Send<TalismanEvent>(new TalismanEquippedEvent(talismanModel.ItemDTO));
            LornetroServiceLocator.Get<InventoryScreen>().ReloadCurrentList(true);
            this.GoBackToCharacters();
        }
		// A mismatch on a slot that is not a free slot shows an error instead. The localization
		// key is the affinity prefix plus the upper-cased affinity name. Each affinity's text
		// color comes from the per-affinity color table, which must hold both affinities.
		if(talismanModel.Affinity != CurrentTalismanSlot.slotAffinityType &&
			CurrentTalismanSlot.slotAffinityType != SimItemAffinityTypes.FreeSlot)
		{
			string talismanAffinityType = LocManager.Instance.GetLocString(StringTable.TALISMAN_AFFINITY + talismanModel.Affinity.ToString().ToUpper()); 
			string panelAffinityType = LocManager.Instance.GetLocString(StringTable.TALISMAN_AFFINITY + CurrentTalismanSlot.slotAffinityType.ToString().ToUpper());
			
			GenericPopupThree genericPopup = ScreenManager.Instance.PushScreen<GenericPopupThree>();

			genericPopup.FillTemp(LocManager.Instance.GetLocString(StringTable.ERROR),
			                      LocManager.Instance.GetSubstitutedLocString(StringTable.TALISMAN_AFFINITY_ERROR,
	                                                         new string[]{StringTable.START_COLOR_TAG,
				                                                          StringTable.END_COLOR_TAG,
		                                                                  StringTable.START_COLOR_TAG,
		                                                                  StringTable.END_COLOR_TAG },
		                                                         new object[]{talismanAffinityType, panelAffinityType,
				                                                              UIConstants.textColorPerAffinity[talismanModel.Affinity],
				                                                              UIConstants.textColorPerAffinity[CurrentTalismanSlot.slotAffinityType]}, true), 
	                      true,
	                      LocManager.Instance.GetLocString(StringTable.OK), 
	                      null,false);		
		}
		// Runs in every path, including a rejected equip, so the set-effect panel always reflects
		// the current slots.
		UpdateTalismanSetEffects();
    }

	public void OnPanelClose()
	{
    }

    /// <summary>
    /// Selects the first AVAILABLE slot in list order by simulating a click; it does nothing when
    /// no slot is empty.
    /// </summary>
    public void SwitchToFreeSlot()
    {
        for( int i = 0; i < talismanSlots.Count; i++)
		{
			if(talismanSlots[i].SlotState == TalismanSlot.State.AVAILABLE)
            {
                OnClickTalismanSlot(talismanSlots[i]);
                break;
            }
		}
    }
    
    /// <summary>
    /// The sorting priority is set to the talisman's affinity before the screen opens.
    /// RefreshTalismanPanels is passed as the callback so the panels and list redraw after the
    /// power-up.
    /// </summary>
    public void OnPowerUpTalisman(PlayerTalismanViewModel talismanModel)
    {
		Singleton<SortingManager>.Instance.SetPriority(UIConstants.AssetItemType.TALISMAN, talismanModel.Affinity);
		PowerUpScreen screen = ScreenManager.Instance.PushScreen<PowerUpScreen>( "PowerUpScreen" );
        screen.InitializeScreen( talismanModel, RefreshTalismanPanels );
    }

    public void OnEvolveTalisman(PlayerTalismanViewModel talismanModel)
    {
		Singleton<SortingManager>.Instance.SetPriority(UIConstants.AssetItemType.TALISMAN, talismanModel.Affinity);
		EvolveScreen screen = ScreenManager.Instance.PushScreen<EvolveScreen>( "EvolveScreen" );
        screen.InitializeScreen( talismanModel, RefreshTalismanPanels );
    }

	/// <summary>
	/// A swap replaces the current slot's talisman with toEquip on the server. The slot is reset to
	/// AVAILABLE before being configured with the new model.
	/// </summary>
	public void OnSwapTalismans(PlayerTalismanViewModel toEquip)
	{
        if(isTalismanSwappable())
        {
            LornetroOnlineManager.Instance.Client.InventoryClient.SwapTalismans(pModel.ItemInstanceId, CurrentTalismanSlot.TalismanModel.ItemInstanceId, toEquip.ItemInstanceId,CurrentTalismanSlot.SlotId);
            CurrentTalismanSlot.Reset(TalismanSlot.State.AVAILABLE, OnClickTalismanSlot);
            CurrentTalismanSlot.Configure( toEquip, OnClickTalismanSlot );
            LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("TALISMAN_SWAP", string.Empty);
            Singleton<EventBus>.Instance.Send<TalismanEvent>(new TalismanSwappedEvent(toEquip.ItemDTO));
            LornetroServiceLocator.Get<InventoryScreen>().ReloadCurrentList(true);
            GoBackToCharacters();
        }
	}

    /// <summary>
    /// The current slot must hold a talisman and be either a free slot or match affinity. The match
    /// is checked against the talisman in the unequipped info panel, not a passed argument.
    /// </summary>
    public bool isTalismanSwappable()
    {
        return (CurrentTalismanSlot.SlotState == TalismanSlot.State.UNAVAILABLE &&
                (CurrentTalismanSlot.slotAffinityType == SimItemAffinityTypes.FreeSlot ||
                (unEquippedTalismanPanel.TalismanViewModel != null &&
                CurrentTalismanSlot.slotAffinityType == unEquippedTalismanPanel.TalismanViewModel.Affinity)));
    }

    /// <summary>
    /// Only the current slot is reset, so the model passed in should be the one in
    /// CurrentTalismanSlot.
    /// </summary>
    private void RemoveTalisman(PlayerTalismanViewModel talismanModel)
    {
        LornetroOnlineManager.Instance.Client.InventoryClient.UnequipTalisman(talismanModel.ItemInstanceId);
        Singleton<EventBus>.Instance.Send<TalismanEvent>(new TalismanUnequippedEvent(talismanModel.ItemDTO));
        CurrentTalismanSlot.Reset(TalismanSlot.State.AVAILABLE, OnClickTalismanSlot);
    }

    /// <summary>
    /// Set effects are recomputed last, after the slot reset, so the removed talisman no longer
    /// counts.
    /// </summary>
    public void OnRemoveTalisman(PlayerTalismanViewModel talismanModel)
    {
	    RemoveTalisman(talismanModel);
	    LornetroServiceLocator.Get<InventoryScreen>().ReloadCurrentList(true);
	    GoBackToCharacters();
	    UpdateTalismanSetEffects();
    }
    
    /// <summary>
    /// Closes whichever info panels are open and shows the character list without forcing a reload.
    /// It then updates the talisman notification and unhighlights the current slot.
    /// </summary>
    public void GoBackToCharacters()
    {
        if(equippedTalismanPanel.gameObject.activeSelf)
        {
            equippedTalismanPanel.Close( );
        }
        if(unEquippedTalismanPanel.gameObject.activeSelf)
        {
            unEquippedTalismanPanel.Close( );
        }
        this.InventoryScreen.DisplayList(InventoryItemsScrollableList.ListElementType.CHARACTER, false, false);
		this.InventoryScreen.CharacterPanel.UpdateTalismanNotification();
        if(CurrentTalismanSlot != null)
        {
            CurrentTalismanSlot.SetSelected(false);
        }
    }

    /// <summary>
    /// Each open info panel is reconfigured with its own model to pick up changed stats. The
    /// current slot is then refreshed through the character panel's talisman panel, and finally the
    /// list is reloaded and its elements redrawn.
    /// </summary>
    public void RefreshTalismanPanels()
    {
        if(equippedTalismanPanel != null && equippedTalismanPanel.gameObject.activeSelf && equippedTalismanPanel.TalismanViewModel != null)
        {
            equippedTalismanPanel.Configure(equippedTalismanPanel.TalismanViewModel, this);
        }
        if(unEquippedTalismanPanel != null&& unEquippedTalismanPanel.gameObject.activeSelf && unEquippedTalismanPanel.TalismanViewModel != null)
        {
            unEquippedTalismanPanel.Configure(unEquippedTalismanPanel.TalismanViewModel, this);
        }
		if(this.InventoryScreen.CharacterPanel.TalismanPanel.CurrentTalismanSlot != null)
		{
			this.InventoryScreen.CharacterPanel.TalismanPanel.CurrentTalismanSlot.RefreshUI();
		}

		this.InventoryScreen.ReloadCurrentList(true);
		this.InventoryScreen.ListManager.ForceElementRefreshForCurrentList();
    }

	public void DeselectItemsFromList()
	{
		this.InventoryScreen.DeselectItemsFromList(InventoryItemsScrollableList.ListElementType.TALISMAN);		
	}
	
	/// <summary>
	/// Does nothing when already inactive. Otherwise it closes the info panels and clears the slot
	/// highlight before the base class disables the panel.
	/// </summary>
	public override void DisablePanel()
	{
		if(!this.gameObject.activeSelf)
		{
			return;
		}
		if(equippedTalismanPanel.gameObject.activeSelf)
        {
            equippedTalismanPanel.Close( );
        }
        if(unEquippedTalismanPanel.gameObject.activeSelf)
        {
            unEquippedTalismanPanel.Close( );
        }
		if(CurrentTalismanSlot != null)
		{
			CurrentTalismanSlot.SetSelected(false);
		}
        base.DisablePanel();
    }

	/// <summary>
	/// Collects the models of all UNAVAILABLE slots in slot order. With none filled, the effect
	/// panel receives an empty list.
	/// </summary>
	private void UpdateTalismanSetEffects()
	{
		List<TalismanViewModel> allEquippedTalismans = new List<TalismanViewModel>();
		foreach(TalismanSlot equippedTalisman in talismanSlots)
		{
			if(equippedTalisman.SlotState == TalismanSlot.State.UNAVAILABLE)
			{
				allEquippedTalismans.Add(equippedTalisman.TalismanModel);
			}
		}
		talismanEffectPanel.Configure(allEquippedTalismans);
	}

}
