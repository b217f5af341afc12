/*
 * Runs the pre-battle team selection screen. OnPush starts OnEnterScreen, which picks an IModel
 * from the transition payload (or builds a dungeon or PVE model from the quest) and then calls
 * InitializeScreen. InitializeScreen fills the character and trooper lists, the team panels,
 * labels, tabs and timer, with most content supplied by the model. CheckAbilityToEnterBattle
 * recomputes party costs and the battle-button state whenever the team, stamina or the screen on
 * top changes. The battle and back buttons both save the chosen party through GetBattleParty
 * before the model starts the battle or leaves. Shared state such as party costs,
 * hasEddie/hasLocalCharacter, isTeamDeckSetUp and isBackCalled links these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using online.common.services.itemtx;
using System.Linq;
using UnityEngine;
using TalviNia.Tags;
using blackcomb.common.services.inventory;
using online.common.services;
using blackcomb.common.services.players;
using online.common.services.relation;
using Lornetro;
using AgentType = Lornetro.SimAgentTypes;
using TalviNia;
using blackcomb.common.services.quest;
using online.common;

public class TeamSelectionScreen : BlackcombScreen
{
	/// <summary>
	/// Strategy object that supplies mode-specific content (location, timer, costs, battle rules,
	/// start and back actions) to the screen. Subclasses must fill homeTeamModel and awayTeamModel,
	/// which the non-abstract helpers below dereference without null checks.
	/// </summary>
	public abstract class IModel
	{
		protected TeamPanel.IModel homeTeamModel;
		protected TeamPanel.IModel awayTeamModel;
		protected SimQuestDefinition questDef;

		public abstract void SetTeamModels(TeamSelectionScreen teamSelectionScreen);
		public abstract string GetLocationLabel();
		public abstract string GetDifficultyLabel();
		public abstract bool IsTimerEnabled();
		public abstract TimeSpan GetRemainingTime();
		public abstract void SetTeamPanels(TeamPanel homeTeamPanel, TeamPanel awayTeamPanel);
		public abstract void SetPartyCosts(GameObject homePartyCost, GameObject awayPartyCost, UILabel homePartyCostLabel, UILabel awayPartyCostLabel);
		public abstract bool CanBattle(int partyCostCurrent, int partyCostAvailable);
		public abstract bool IsStaminaRequirementFulfilled();
		public abstract bool IsLockedSecret();
		public abstract void StartBattle(BlackcombPartyDTO partyDTO, RentalTrooperDTO[] troopers);
		public abstract void OnBackButton();

		/// <summary>
		/// Requires awayTeamModel to be an EnemyTeamPanelModel; otherwise the `as` cast gives null
		/// and the call throws. The result drives the number of enemy battle-line tabs and the wave
		/// label.
		/// </summary>
		public int GetBattlesCount()
		{
			return (awayTeamModel as EnemyTeamPanelModel).GetBattlesCount();
		}

		/// <summary>
		/// Default rule applied with the same totals to every list element. For example, 14 used of
		/// 15 available returns true; 16 of 15 returns false.
		/// </summary>
		public virtual bool IsCharListElementSelectable(float playerPartyCostCurrent, float playerPartyCostAvailable)
		{
			return playerPartyCostCurrent <= playerPartyCostAvailable;
		}

		public virtual void SetLeaderMarkers(GameObject leaderMarker, GameObject bossMarker)
		{
		}

		/// <summary>
		/// The marker is hidden first, then attached to the first of slots 0–2 that shows a
		/// character and centred on it with a zero local position. If none of the three shows a
		/// character, it stays hidden. The panel must have at least three slots.
		/// </summary>
		public virtual void SetLeaderMarker(GameObject leaderMarker, TeamPanel playerTeamPanel)
		{
			List<TeamSlot> teamSlots = playerTeamPanel.TeamSlots;
			leaderMarker.gameObject.SetActive(false);

			for (int i = 0; i < 3; ++i)
			{
				if (teamSlots[i].IsDisplayingChar)
				{
					Transform slotTransform = playerTeamPanel.GetSlotTransform(i);
					leaderMarker.SetActive(true);
					leaderMarker.transform.parent = slotTransform;
					leaderMarker.transform.localPosition = Vector3.zero;
					break;
				}
			}
		}

		public virtual bool IsTroopersListEnabled()
		{
			return true;
		}

		public virtual bool IsAdditionalInfoEnabled()
		{
			return false;
		}

		public virtual void SetAdditionalInfo(UISteppedProgressBar streakProgressBar, UILabel streakDetailsLabel, Color enabledColor, Color disabledColor)
		{
		}

		public virtual int GetHomePartyCost(TeamPanel panel)
		{
			return homeTeamModel.GetPartyCost(panel);
		}

		public int GetAwayPartyCost(TeamPanel panel)
		{
			return awayTeamModel.GetPartyCost(panel);
		}

		/// <summary>
		/// Index -1 and a shown boss marker are the fixed arguments for the home side; only the
		/// away side takes a battle-line index.
		/// </summary>
		public void LoadHomeCharactersData(TeamPanel homeTeamPanel)
		{
			homeTeamModel.LoadCharactersData(homeTeamPanel, -1, true);
		}

		/// <summary>
		/// The default index of -1 is used at screen start; UpdateEnemyCharactersTable passes a tab
		/// index and shows the boss marker only on the last tab.
		/// </summary>
		public void LoadAwayCharactersData(TeamPanel awayTeamPanel, int battleLineIndex = -1, bool showBossMarker = true)
		{
			awayTeamModel.LoadCharactersData(awayTeamPanel, battleLineIndex, showBossMarker);
		}

		public virtual void SetBattleBtns(ref UILabel battleBtnLabel, ref UILabel battleDisabledBtnLabel)
		{
		}

		/// <summary>
		/// Default stamina popup has a cancel button with no action and a store button. The store
		/// button opens the real-money store on its first tab (index 0) and refreshes the currency
		/// overlay's social display.
		/// </summary>
		public virtual void ModifyNeedStaminaPopUp(GenericPopupTwo popUp)
		{
			popUp.FillTemp(
				LocManager.Instance.GetLocString("NEED_STAMINA_POPUP_TITLE"),
				LocManager.Instance.GetLocString("NEED_STAMINA_POPUP_MESSAGE"),
				LocManager.Instance.GetLocString("NEED_STAMINA_POPUP_CANCEL"),
				null,
				LocManager.Instance.GetLocString("NEED_STAMINA_POPUP_STORE"),
				() =>
				{
					ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>(null).Setup(StoreHelper.GetStoreCatalogs(), 0);
					CurrencyOverlayScreen.UpdateSocialDisplay(true, true);
				},
				-1);
		}
	}

	/// <summary>
	/// Pairs the party DTO sent to the server with the rented troopers so StartBattle can pass both
	/// to the model after its delay.
	/// </summary>
	private class BattleParty
	{
		public BlackcombPartyDTO party { get; set; }
		public RentalTrooperDTO[] troopers { get; set; }
	}

	private const string TEAM_SELECTION_UIPOOL = "TeamSelectionUIPool";
	private const string TEAM_SELECTION_PREFAB = "TeamSelectCharacterListElement";
	private const string TEAM_SELECTION_FILLER = "FillerListElement";

	private const string TROOPER_SELECTION_PREFAB = "TeamSelectTrooperListElement";
	private const string TROOPER_SELECTION_FILLER = "FillerTrooperListElement";

	// Public Setting UI Elements
	#region Public Setting UI Elements
	[SerializeField]
	private List<TeamSlot> unlockEddieSlots;

	/// <summary>
	/// User ids whose rented trooper can be used now, rebuilt by LoadRentedTroopersList.
	/// LoadTrooperData marks every trooper not in this list as unavailable, so it must be filled
	/// first.
	/// </summary>
	public List<long> availableTrooperIds = new List<long>();

	[SerializeField]
	private TabsItems battleLinesTabs;

	[SerializeField]
	private TabsItems teamDeckTabs;

	[RagTag("Location_Label")]
	private UILabel locationLabel;

	[RagTag("Difficulty_Lbl")]
	private UILabel difficultyLabel;

	[RagTag("Timer_View")]
	private TimerView timerView;

	[RagTag("PlayerPartyCost_Label")]
	private UILabel playerPartyCostLabel;

	[RagTag("EnemyPartyCost_Label")]
	private UILabel enemyPartyCostLabel;

	[RagTag("PlayerPartyCost_Value")]
	private UILabel playerPartyCostValue;

	[RagTag("EnemyPartyCost_Value")]
	private UILabel enemyPartyCostValue;

	[RagTag("PlayerPartyCost")]
	private GameObject playerPartyCostContainer;

	[RagTag("EnemyPartyCost")]
	private GameObject enemyPartyCostContainer;

	[RagTag("WaveIndex")]
	private GameObject waveIndexContainer;

	[RagTag("WaveIndexValue")]
	private UILabel waveIndexValue;

	[RagTag("CharacterScrollableList")]
	private TeamSelectScrollableList teamSelectScrollableList;

	[RagTag("TrooperScrollableList")]
	private TeamSelectScrollableList trooperSelectScrollableList;

	[RagTag("ScrollableMenuWidget")]
    private ScrollableListMenuWidget listMenuWidget;

	[RagTag("PlayerTeamPanel")]
	private TeamPanel playerTeamPanel;

	[RagTag("PlayerTeamPanel")]
	private TweenPosition playerTeamPanelTween;

	[RagTag("EnemyTeamPanel")]
	private TeamPanel enemyTeamPanel;

	[RagTag("EnemyTeamPanel")]
	private TweenPosition enemyTeamPanelTween;

	[RagTag("Info_Btn")]
	private UIButton infoBtn;

	[RagTag("Battle_Btn")]
	private UIButton battleBtn;

	[RagTag("BattleDisabled_Btn")]
	private UIButton battleDisabledBtn;

	[RagTag("StaminaCost_Label")]
	private UILabel battleBtnLabel;

	[RagTag("DisabledStaminaCost_Label")]
	private UILabel battleDisabledBtnLabel;

	[RagTag("StaminaCost_Sprite")]
	private UISprite battlePVEStaminaSprite;

	[RagTag("APVPTicket_Sprite")]
	private UISprite battleSAPVPStaminaSprite;

	[RagTag("DisabledStaminaCost_Sprite")]
	private UISprite battleDisabledPVEStaminaSprite;

	[RagTag("DisabledAPVPTicket_Sprite")]
	private UISprite battleDisabledSAPVPStaminaSprite;

	[RagTag("Leader_Marker")]
	private GameObject leaderMarker;

	[RagTag("Boss_Marker")]
	private GameObject bossMarker;

	[RagTag("VFX_Trigger")]
	private GameObject vfxTrigger;

	[RagTag("ListsContainer")]
	private UIWidget listContainer;

	[RagTag("AdditionalInfo")]
	private GameObject additionalInfo;

	[RagTag("ProgressBar - Streak")]
	private UISteppedProgressBar streakProgressBar;

	[RagTag("Label - Streak Details")]
	private UILabel streakDetailsLabel;

	public PlayAudioSource audioSourceScript;
	public Color streakDetailsEnabledColor;
	public Color streakDetailsDisabledColor;

	/// <summary>
	/// Seconds StartBattle waits between saving the party and handing off to the model.
	/// </summary>
	public float delayTimeForVFX = 1.0f;
	#endregion

	private List<CharacterListElement.CharacterListElementModel> characterListElements = new List<CharacterListElement.CharacterListElementModel>();
	private List<TrooperListElement.TrooperListElementModel> trooperListElements = new List<TrooperListElement.TrooperListElementModel>();

	// Other private fields
	#region Private Fields
	private int currentTeamDeckTab = 0;

	/// <summary>
	/// Cost of the current home team and the cap taken from the local player's level;
	/// CheckAbilityToEnterBattle and OnBattleDisabled compare the two.
	/// </summary>
	private int playerPartyCostCurrent = 0;
	private int playerPartyCostAvailable = 0;
	/// <summary>
	/// Enemy cost cap, set from a player level only in APVP; it is 0 in all other modes.
	/// </summary>
	private int enemyPartyCostMaximum = 0;

	private bool isQuest = false;
	private SimQuestDefinition _questDef;
	private BlackcombQuestType _questType;
	/// <summary>
	/// False from OnEnterScreen until InitTeamDeckTabs runs. While false, the real battle button
	/// stays hidden and OnBattle returns before starting a battle.
	/// </summary>
	private bool isTeamDeckSetUp = false;
	/// <summary>
	/// Set by the battle and back buttons so that a repeated back press, for example from Update on
	/// later frames, is ignored until the next OnEnterScreen.
	/// </summary>
	private bool isBackCalled = false;

	/// <summary>
	/// Set by CheckAbilityToEnterBattle: whether the team holds a Player1 agent and whether it
	/// holds a local player's character. Both are needed to battle and both pick the
	/// OnBattleDisabled message.
	/// </summary>
	private bool hasEddie;
	private bool hasLocalCharacter;

	
	private CompoundTween onEnterTween;

	private Dictionary<int, SimTunableObject> characterTunableObjects;

	private IModel teamSelectionModel;
	#endregion
	// Private fields for character sorting
	private long lastStaminaQuantity;

	/// <summary>
	/// Built once, on the first LoadCharacterList call, and then reused to configure the sort
	/// widget and to read each parameter's sort state.
	/// </summary>
	private SortingParameter<PlayerCharacterViewModel>[] characterSortingParams;

    /// <summary>
    /// Comparers applied in order by CharacterSortFunc. They are rebuilt by
    /// SortAndFilterCharacterData every time the list is loaded.
    /// </summary>
    public List<Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>> characterSortFuncs = new List<Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>>();

	public List<Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>> trooperSortFuncs = new List<Func<PlayerCharacterViewModel, PlayerCharacterViewModel, int>>();
	
	/// <summary>
	/// Kept so a new battle-line tab change can stop a fade that is still running before starting
	/// another.
	/// </summary>
	private Coroutine updateEnemyCharactersTableCoroutine;

	/// <summary>
	/// Negative when the team is over its cost cap, e.g. 15 available minus 17 used gives -2.
	/// </summary>
	public int PartyCostRemaining
	{
		get
		{
			return playerPartyCostAvailable - playerPartyCostCurrent;
		}
	}

	public TeamPanel PlayerTeamPanel
	{
		get
		{
			return playerTeamPanel;
		}
	}

	public TeamSelectScrollableList TeamSelectScrollableList
	{
		get { return teamSelectScrollableList; }
	}

	public TeamSelectScrollableList TrooperSelectScrollableList
	{
		get { return trooperSelectScrollableList; }

	}
	#region MonoBehaviours
	private void Awake()
	{
		// Resets the enter tween at once so the screen starts in its pre-animation pose until
		// OnEnterScreen plays it forward.
		onEnterTween = GetComponent<CompoundTween>();
		onEnterTween.ResetToBeginning();
	}

	/// <summary>
	/// Updates the party cost UI
	/// </summary>
	/// <param name="currentCost"></param>
	/// <param name="partyCostAvailable"></param>
	/// <param name="partyCostLabel"></param>
	public static void UpdatePartyCost(int currentCost, int partyCostAvailable, UILabel partyCostLabel)
	{
		// Shows "current/available"; for example 12 and 10 give "12/10" in red, while 10 and 10
		// give "10/10" in white.
		partyCostLabel.text = currentCost + "/" + partyCostAvailable;

		if (currentCost <= partyCostAvailable)
		{
			partyCostLabel.color = Color.white;
		}
		else
		{
			partyCostLabel.color = Color.red;
		}
	}

	/// <summary>
	/// Sets the location label
	/// </summary>
	/// <param name="location"></param>
	private void SetLocationLabel(string location)
	{
		locationLabel.text = location;
	}

	/// <summary>
	/// Sets the difficulty label and toggles visibility based on whether the difficulty is not empty
	/// </summary>
	/// <param name="difficulty">the difficulty text to show</param>
	private void SetDifficultyLabel(string difficulty)
	{
		// Any non-empty difficulty, even whitespace, shows the label; an empty string hides it and
		// keeps the old text.
		bool enable = difficulty != string.Empty;
		difficultyLabel.gameObject.SetActive(enable);

		if (enable)
		{
			difficultyLabel.text = difficulty;
		}
	}
	#endregion
	/// <summary>
	/// Initializes the screen UI
	/// </summary>
	public void InitializeScreen()
	{
		// Order matters: party cost caps are read before the lists load, and the model is asked
		// for labels, panels and tabs only after the lists exist. CheckAbilityToEnterBattle runs
		// last so the button state reflects everything above.
		BlackcombPlayerDTO localUser = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;

		Dictionary<int, SimTunableObject> rankingConstants = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData, (int)PlayerRankEnum.MaxPartyCost);
		SimGrowthCurveDefinition partyCostSimGrowthCurveDef = rankingConstants[(int)PlayerRankEnum.MaxPartyCost] as SimGrowthCurveDefinition;

		// Local/Home Player
		playerPartyCostCurrent = 0;
		// The growth curve is indexed by level minus one, so a level 1 player reads Data[0] and a
		// level 30 player Data[29].
		playerPartyCostAvailable = partyCostSimGrowthCurveDef.Data[(localUser.level - 1)];

		// Enemy Player
		if (Singleton<APVPMatchManager>.HasInstance && Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
		{
			if (Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchManager.APVPMatchState.DefenseTest)
			{
				// Math.Max clamps a level of 0 or below up to 1, so the index never goes under 0.
				enemyPartyCostMaximum = partyCostSimGrowthCurveDef.Data[Math.Max(Singleton<APVPMatchManager>.Instance.CurrentUserDef.level, 1) - 1];
			}
			else
			{
				enemyPartyCostMaximum = partyCostSimGrowthCurveDef.Data[Singleton<APVPMatchManager>.Instance.TargetOpponent.level - 1];
			}
		}
		else
		{
			enemyPartyCostMaximum = 0;
		}

		// Old list elements are disposed before new ones load so repeated entries to the screen do
		// not stack elements.
		UnlockEddieSlots();
		teamSelectScrollableList.DisposeList(true);
		trooperSelectScrollableList.DisposeList(true);

		float yCoord;
		// With social features on, the rented trooper ids are gathered before trooper data so each
		// trooper can be flagged as available or not. The panels are then placed at y 77 to leave
		// space for the trooper list.
		if (Singleton<BlackcombSocialFriendsManager>.HasInstance && Singleton<BlackcombSocialFriendsManager>.Instance.IsBlackcombSocialAvailable)
		{
			LoadRentedTroopersList();
			LoadTrooperData();
			LoadTrooperList(trooperListElements, TEAM_SELECTION_UIPOOL, TROOPER_SELECTION_PREFAB, TROOPER_SELECTION_FILLER, TeamSelectScrollableList.ListElementType.FRIEND_CHARACTER);

			// This height is replaced later by ShowLowerInfo, which uses the model's trooper and
			// info flags.
			listContainer.height = 225 + 11; //Total Table height: 236;
			yCoord = 77;
		}
		else
		{
			trooperSelectScrollableList.gameObject.SetActive(false);

			listContainer.height = 160;
			yCoord = 0;
		}

		LoadCharactersData();
		LoadCharacterList(characterListElements, TEAM_SELECTION_UIPOOL, TEAM_SELECTION_PREFAB, TEAM_SELECTION_FILLER,TeamSelectScrollableList.ListElementType.CHARACTER);

		// Only the y of each tween's start and end is changed, so the panels keep their horizontal
		// slide but sit at the height picked above.
		enemyTeamPanelTween.from = new Vector3(enemyTeamPanelTween.from.x, yCoord, enemyTeamPanelTween.from.z);
		enemyTeamPanelTween.to = new Vector3(enemyTeamPanelTween.to.x, yCoord, enemyTeamPanelTween.to.z);
		playerTeamPanelTween.from = new Vector3(playerTeamPanelTween.from.x, yCoord, playerTeamPanelTween.from.z);
		playerTeamPanelTween.to = new Vector3(playerTeamPanelTween.to.x, yCoord, playerTeamPanelTween.to.z);

		if (vfxTrigger != null)
		{
			vfxTrigger.SetActive(false);
		}

		SetLocationLabel(teamSelectionModel.GetLocationLabel());
		SetDifficultyLabel(teamSelectionModel.GetDifficultyLabel());
		
		timerView.gameObject.SetActive(teamSelectionModel.IsTimerEnabled());
		if (teamSelectionModel.IsTimerEnabled())
		{
			TimeSpan remainingTime = teamSelectionModel.GetRemainingTime();
			// Timers longer than 3650 days are shown as 12 hours instead. For example, a remaining
			// time of 20 years starts the view at 12:00:00.
			if (remainingTime.TotalDays > 3650) // 10 y + buffer ~ 3650
			{
				remainingTime = TimeSpan.FromHours(12);
			}

			timerView.StartTimer(remainingTime, OnQuestTimeout);
		}

		teamSelectionModel.SetTeamPanels(playerTeamPanel, enemyTeamPanel);

		ShowLowerInfo(teamSelectionModel.IsTroopersListEnabled(), teamSelectionModel.IsAdditionalInfoEnabled());
		teamSelectionModel.SetAdditionalInfo(streakProgressBar, streakDetailsLabel, streakDetailsEnabledColor, streakDetailsDisabledColor);
		additionalInfo.SetActive(teamSelectionModel.IsAdditionalInfoEnabled());

		InitEnemyTeamTabs();
		InitTeamDeckTabs();
		InitWaveIndex();

		playerTeamPanel.RepositionUnlockedSlots();
		enemyTeamPanel.RepositionUnlockedSlots();

		CheckAbilityToEnterBattle();
	}

	private void InitWaveIndex()
	{
		// Needs an APVPMatchManager instance, since Instance is used here without the HasInstance
		// check made in InitializeScreen.
		if (Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
		{
			waveIndexContainer.SetActive(false);
		}
		else
		{
			int battles = teamSelectionModel.GetBattlesCount();

			waveIndexContainer.SetActive(true);
			// The label key is built from the battle count, e.g. 3 battles reads
			// "LABEL_BATTLES_3".
			waveIndexValue.text = LocManager.Instance.GetLocString("LABEL_BATTLES_" + battles);
		}
	}

	private void InitEnemyTeamTabs()
	{
		if (Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
		{
			battleLinesTabs.Clear();
		}
		else
		{
			// One tab per battle, with keys "PVE_BATTLELINE_TAB_1" to "PVE_BATTLELINE_TAB_n". The
			// last tab (index battles - 1) is selected at start, matching the first enemy load.
			int battles = teamSelectionModel.GetBattlesCount();

			List<string> tabs = new List<string>();
			for (int i = 1; i <= battles; ++i)
			{
				string locString = LocManager.Instance.GetLocString("PVE_BATTLELINE_TAB_" + i);
				tabs.Add(locString);
			}

			battleLinesTabs.SetItems(tabs, battles - 1, null);
			// Removing the handler before adding it keeps a single subscription when the screen is
			// initialised again.
			battleLinesTabs.onChangeSelectedIndex -= OnChangeBattleLineTabSelectedIndex;
			battleLinesTabs.onChangeSelectedIndex += OnChangeBattleLineTabSelectedIndex;
		}
	}

	private void InitTeamDeckTabs()
	{
		isTeamDeckSetUp = true;

		// Team deck tabs appear only for EventSpecialGacha quests; every other mode clears them.
		// isTeamDeckSetUp is still set to true above, so the battle button can show either way.
		if (!isQuest || _questType != BlackcombQuestType.EventSpecialGacha)
		{
			teamDeckTabs.Clear();
			return;
		}

		List<string> tabs = new List<string>();
		for (int i = 0; i < GlobalVars.TeamDeckCount; ++i)
		{
			tabs.Add(LocManager.Instance.GetLocString("LABEL_NAME_TEAMDECK_" + (i + 1)));
		}
		int defaultTeamDeckTab = TeamDecksManager.Instance.GetDefaultTeamDeckTab(_questDef);
		//set onenter tab index to selected index so as not to trigger callback
		currentTeamDeckTab = defaultTeamDeckTab;

		// Both handlers are attached here because OnEnterScreen set them to null, which also drops
		// any subscription from an earlier visit.
		playerTeamPanel.onCharacterAdded += this.TeamSelectScrollableList.MarkAsSelected;
		teamDeckTabs.onChangeSelectedIndex += SaveCurrentUpdateTeamDeck;

		teamDeckTabs.SetItems(tabs);
		teamDeckTabs.SelectedTabIndex = defaultTeamDeckTab;
	}

	/// <summary>
	/// Runs when the player picks another deck tab. The panel's current ids are saved under the
	/// previous tab before currentTeamDeckTab changes, then the panel loads the new tab's deck.
	/// Reversing these steps would save the old team under the new tab.
	/// </summary>
	private void SaveCurrentUpdateTeamDeck(int tabIndex)
	{
		long[] characterIds = playerTeamPanel.GetCharacterInstanceIds();
		TeamDecksManager.Instance.UpdateLocalCachedDefaultTeamDeckTab(_questDef, tabIndex);
		TeamDecksManager.Instance.UpdateLocalCachedTeamDeck(_questDef, currentTeamDeckTab, characterIds);
		currentTeamDeckTab = tabIndex;
		playerTeamPanel.ReplaceTeamDeck(_questDef, tabIndex);

		CheckAbilityToEnterBattle();
	}

	private void OnChangeBattleLineTabSelectedIndex(int tabIndex)
	{
		// Tab indices start at 0 while the label keys start at 1, so tab 0 shows
		// "LABEL_BATTLES_1".
		waveIndexValue.text = LocManager.Instance.GetLocString("LABEL_BATTLES_" + (tabIndex + 1));

		if (updateEnemyCharactersTableCoroutine != null)
		{
			StopCoroutine(updateEnemyCharactersTableCoroutine);
		}

		updateEnemyCharactersTableCoroutine = StartCoroutine(UpdateEnemyCharactersTable(tabIndex));
	}

	/// <summary>
	/// Fades the enemy table out, reloads it for the tab, waits, and fades it back in. Fading out
	/// at 20 alpha per second takes about 0.05 s from full; fading in at 5 per second takes about
	/// 0.2 s. The boss marker is requested only for the last tab.
	/// </summary>
	private IEnumerator UpdateEnemyCharactersTable(int tabIndex)
	{
		UIWidget table = enemyTeamPanel.TableWidget;

		while (table.alpha > 0)
		{
			table.alpha -= Time.deltaTime * 20f;
			yield return null;
		}

		enemyTeamPanel.Reset();
		teamSelectionModel.LoadAwayCharactersData(enemyTeamPanel, tabIndex, tabIndex == teamSelectionModel.GetBattlesCount() - 1);

		yield return new WaitForSeconds(0.2f);

		while (table.alpha < 1f)
		{
			table.alpha += Time.deltaTime * 5f;
			yield return null;
		}

		enemyTeamPanel.RepositionUnlockedSlots();
	}

	private void ShowLowerInfo(bool showTroopers, bool showBattleInfo)
	{
		trooperSelectScrollableList.gameObject.SetActive(showTroopers);
		// The list height is 236 when troopers or battle info are shown and 180 otherwise.
		listContainer.height = (showTroopers || showBattleInfo) ? 225 + 11 : 169 + 11; //Total Table height: 180, showing troopers: 236;
	}

	private void OnQuestTimeout()
	{
		ScreenTransitioner.Instance.TransitionToMainScreen<HomeScreen>(null, true);
	}

	/// <summary>
	/// Sets up the screen model from the transition payload and plays the enter animation
	/// </summary>
	private IEnumerator OnEnterScreen()
	{
		isBackCalled = false;
		isTeamDeckSetUp = false;
		teamDeckTabs.onChangeSelectedIndex = null;
		playerTeamPanel.onCharacterAdded = null;
		playerTeamPanel.onCharacterRemoved = this.TeamSelectScrollableList.UnMarkSelected;
		onEnterTween.ResetToBeginning();

		TeamSelectionScreenModelPayload payload = ScreenTransitioner.Instance.GetScreenModelPayload() as TeamSelectionScreenModelPayload;
		SimQuestDefinition questDef = null;
		if (payload != null)
		{
			teamSelectionModel = payload.model;
			if (payload.screenSimDefinition != null)
			{
				questDef = payload.screenSimDefinition as SimQuestDefinition;
			}
		}

		if (teamSelectionModel == null)
		{
			// Event-world and regular-dungeon quests get the dungeon model with up to 6 selectable
			// list elements. Every other case, including a null quest, gets the PVE model.
			if (questDef != null && (questDef.World.QuestType == BlackcombQuestType.EventWorld || questDef.World.QuestType == BlackcombQuestType.RegularDungeon))
			{
				teamSelectionModel = new DungeonTeamSelectionModel(questDef);
				teamSelectScrollableList.UpdateMaxSelectedElements(6);
			}
			else
			{
				teamSelectionModel = new PVETeamSelectionModel(questDef);
			}
		}

		if (questDef != null)
		{
			isQuest = true;
			_questDef = questDef;
			_questType = questDef.World.QuestType;

			// Other quest types need the world map: it is activated if no MapController is
			// registered, and its camera controls are turned off while this screen is open.
			if (!BlackcombQuestValidator.IsEventWorld(questDef) && !BlackcombQuestValidator.IsRegularDungeon(questDef))
			{
				if (!BlackcombServiceLocator.IsRegistered<MapController>())
				{
					yield return StartCoroutine(ScreenTransitioner.Instance.ActivateMainScreenMap(questDef.World));
				}

				MapController mapController = BlackcombServiceLocator.Get<MapController>();
				if (mapController != null)
				{
					mapController.DisableMapCameraControls();
				}
			}
		}

		// The model sets up its team models before InitializeScreen, because the helpers it calls
		// use them.
		teamSelectionModel.SetTeamModels(this);

		yield return new WaitForSeconds(0.1f);

		InitializeScreen();

		// Waits for the screen transition to end so overlays, audio and the enter tween start on a
		// visible screen.
		while (ScreenTransitioner.Instance.transitionInProgress)
		{
			yield return null;
		}

		if (ScreenManager.Instance.GetScreenOverlay("CurrencyOverlayScreen") == null)
		{
			ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>(null);
		}

		SetCurrencyMode(Singleton<APVPMatchManager>.Instance.IsAPVPEnabled);

		if (ScreenManager.Instance.GetScreenOverlay("LoadingScreen") != null)
		{
			ScreenManager.Instance.HideScreenOverlay<LoadingScreen>(null);
		}

		yield return new WaitForEndOfFrame();

		if (audioSourceScript != null)
		{
			audioSourceScript.TriggerAudio();
		}
		AudioManager.Instance.StopPlayingBackgroundAudioSFXLoop();

		yield return null;

		onEnterTween.PlayForward();
		AppState.ChangeAppState("TeamSelection");
		// Party cost containers are set up after the tween starts and before OnInitialized signals
		// that the screen is ready.
		teamSelectionModel.SetPartyCosts(playerPartyCostContainer, enemyPartyCostContainer, playerPartyCostLabel, enemyPartyCostLabel);
		OnInitialized();
	}

	/// <summary>
	/// Switches the currency overlay and battle button sprites between stamina and APVP tickets
	/// </summary>
	private void SetCurrencyMode(bool isAPVP)
	{
		CurrencyOverlayScreen.SetCurrencyMode(isAPVP);

		battlePVEStaminaSprite.gameObject.SetActive(!isAPVP);
		battleSAPVPStaminaSprite.gameObject.SetActive(isAPVP);
		battleDisabledPVEStaminaSprite.gameObject.SetActive(!isAPVP);
		battleDisabledSAPVPStaminaSprite.gameObject.SetActive(isAPVP);
	}

	/// <summary>
	/// Hides the extra Eddie slots until the unlocking quest is cleared
	/// </summary>
	private void UnlockEddieSlots()
	{
		if (unlockEddieSlots.Count > 0)
		{
			// Hides every extra slot as soon as one location event for the unlock quest is not
			// cleared. Each matching event's Quest must be a SimUnlockableType, or the cast gives
			// null and IsCleared throws.
			foreach (KeyValuePair<int, SimTunableObject> locationEventPair in GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.LocationEvent, 1))
			{
				SimLocationEventDefinition locationEvent = locationEventPair.Value as SimLocationEventDefinition;
				if (locationEvent != null && locationEvent.questId == GlobalVars.EddieSlotsQuestIdUnlock && !(locationEvent.Quest as SimUnlockableType).IsCleared(BlackcombOnlineManager.Instance.Client.QuestClient))
				{
					foreach (TeamSlot slot in unlockEddieSlots)
					{
						slot.gameObject.SetActive(false);
					}
					break;
				}
			}

			// Slots are re-laid out only when the list has entries, so the layout closes the gaps
			// left by hidden slots.
			playerTeamPanel.RepositionUnlockedSlots();
		}
	}

	public override void OnPush()
	{
		// Registration lets other code find this screen through the service locator while it is
		// pushed. OnPop and OnDestroy remove it.
		BlackcombServiceLocator.Register(this);
		base.OnPush();
		// Seeds the stamina value StaminaCheck compares against, so the first poll triggers a
		// recheck only if stamina really changed.
		lastStaminaQuantity = InventoryTools.GetStaminaQuantityWithGenerators();
		StartCoroutine(OnEnterScreen());
		StartCoroutine(StaminaCheck());
	}

	/// <summary>
	/// Called when the screen moves to top
	/// </summary>
	public override void OnPop()
	{
		BlackcombServiceLocator.Unregister<TeamSelectionScreen>();
		base.OnPop();
	}

	protected override void OnDestroy()
	{
		BlackcombServiceLocator.Unregister<TeamSelectionScreen>();
		base.OnDestroy();
	}

	public override void OnReturn(UIScreen fromScreen)
	{
		CurrencyOverlayScreen.UpdateSocialDisplay(false, true);
		base.OnReturn(fromScreen);
		// Rechecks after a screen on top closes, since stamina or inventory may have changed
		// there.
		CheckAbilityToEnterBattle();
	}

	private void LoadRentedTroopersList()
	{
		availableTrooperIds.Clear();

		Dictionary<long, RelationDTO> relationDTOs;
		// Relations are read from the group under key 3; if it is missing or null, no trooper is
		// available.
		if (!Singleton<RelationManager>.Instance.allRelations.TryGetValue(3, out relationDTOs) || relationDTOs == null)
		{
			return;
		}

		foreach (KeyValuePair<long, RelationDTO> factNodeIdPair in relationDTOs)
		{
			online.common.services.UserInfo destUser = factNodeIdPair.Value.dest_user;
			// Users without the rented-available marker in their own meta are skipped. The rest
			// are available when the relation meta has no date, or when the projected server time
			// has reached that date.
			if (destUser.meta == null || !destUser.meta.ContainsKey(GlobalVars.USER_META_RENTED_AVAILABLE_DATE))
			{
				continue;
			}

			Dictionary<string, string> meta = MetaHelper.GetMetaMap(factNodeIdPair.Value.meta);
			string availableDate;
			if (meta != null && meta.TryGetValue(GlobalVars.USER_META_RENTED_AVAILABLE_DATE_KEY, out availableDate))
			{
				DateTime dt;
				// If the date fails to parse, dt stays at DateTime.MinValue, so the time check
				// passes and the trooper counts as available.
				DateTime.TryParse(availableDate, out dt);
				if (BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime >= dt)
				{
					availableTrooperIds.Add(Convert.ToInt64(destUser.id));
				}
			}
			else
			{
				availableTrooperIds.Add(Convert.ToInt64(destUser.id));
			}
		}
	}

	/// <summary>
	/// Checks each second if the stamina quantity changed
	/// and updates the ability to enter battle
	/// </summary>
	/// <returns></returns>
	private IEnumerator StaminaCheck()
	{
		// Polls once per second for as long as the coroutine runs, and recalculates battle ability
		// only when the stamina total (or APVP tickets, in APVP mode) changes.
		while (true)
		{
			yield return new WaitForSeconds(1.0f);

			bool isAPVP = Singleton<APVPMatchManager>.HasInstance && Singleton<APVPMatchManager>.Instance.IsAPVPEnabled;
			long staminaQuantity = InventoryTools.GetStaminaQuantityWithGenerators(isAPVP);

			if (staminaQuantity != lastStaminaQuantity)
			{
				lastStaminaQuantity = staminaQuantity;
				CheckAbilityToEnterBattle();
			}
		}
	}

	/// <summary>
	/// Loads the data for available rented troopers
	/// </summary>
	private void LoadTrooperData()
	{
		if (Singleton<BlackcombSocialFriendsManager>.Instance.IsBlackcombSocialAvailable)
		{
			trooperListElements.Clear();

			foreach (KeyValuePair<long, online.common.services.UserInfo> trooperInfo in Singleton<BlackcombSocialFriendsManager>.Instance.trooperUserIdtoUserInfo)
			{
				// Skips friends without a representative character, those whose item data cannot
				// be built, and muted characters. The rest are listed, with those missing from
				// availableTrooperIds marked unavailable.
				if (trooperInfo.Value.meta == null || !trooperInfo.Value.meta.ContainsKey(GlobalVars.PLAYER_META_REPCHAR_KEY))
				{
					continue;
				}

				blackcomb.common.IItemDataProvider itemProvider = RemoteInventoryTools.GetRepCharItemDataProvider(trooperInfo.Value);
				if (itemProvider == null)
				{
					continue;
				}

				PlayerCharacterViewModel characterVM = new PlayerCharacterViewModel(itemProvider);
				if (characterVM.Muted)
				{
					continue;
				}

				if (!availableTrooperIds.Contains(trooperInfo.Key))
				{
					characterVM.IsNotAvailable = true;
				}

				trooperListElements.Add(new TrooperListElement.TrooperListElementModel(characterVM, trooperInfo.Value, false));
			}
		}
	}

	/// <summary>
	/// Loads the data for available characters
	/// </summary>
	private void LoadCharactersData()
	{
		teamSelectionModel.LoadHomeCharactersData(playerTeamPanel);

		// The boss marker is hidden before the enemy side loads, so it shows afterwards only if
		// the load turns it on again.
		bossMarker.SetActive(false);
		teamSelectionModel.LoadAwayCharactersData(enemyTeamPanel);
		teamSelectionModel.SetLeaderMarkers(leaderMarker, bossMarker);
	}

	/// <summary>
	/// Creates the character list elements, populate the scrollable list and sorts them
	/// </summary>
	private void LoadCharacterList(List<CharacterListElement.CharacterListElementModel> listData, string poolName, string prefabName, string fillerPrefabName, TeamSelectScrollableList.ListElementType elementType)
	{
		// Sorting parameters and the widget's configuration are created once and kept for later
		// loads.
		if (characterSortingParams == null)
		{
			characterSortingParams = PlayerCharacterViewModel.GetSortingParameters();
			listMenuWidget.Configure(characterSortingParams);
		}

		SortAndFilterCharacterData();

        // Sorts with the comparer chain that SortAndFilterCharacterData just rebuilt, so the list
        // follows the widget's current sort state.
        listData.Sort(CharacterSortFunc);

		teamSelectScrollableList.DisposeList(false);
		teamSelectScrollableList.LoadList(listData, poolName, prefabName, elementType, fillerPrefabName);
	}

	/// <summary>
	/// Creates the trooper list elements, populates the scrollable list and sorts them
	/// </summary>
	private void LoadTrooperList(List<TrooperListElement.TrooperListElementModel> listData, string poolName, string prefabName, string fillerPrefabName, TeamSelectScrollableList.ListElementType elementType)
	{
		SortAndFilterTrooperData();
		
		listData.Sort(TrooperSortFunc);

		trooperSelectScrollableList.DisposeList(false);
		trooperSelectScrollableList.LoadList(listData, poolName, prefabName, elementType, fillerPrefabName);
	}

	/// <summary>
	/// Checks the party cost requirement and player status requirement to enter the next screen
	/// </summary>
	public void CheckAbilityToEnterBattle()
	{
		// Runs after every team, tab, stamina or return change. It moves the leader marker,
		// refreshes both cost labels, updates selectability, checks team make-up and inventory
		// overflow, then shows one of the two battle buttons.
		try
		{
			teamSelectionModel.SetLeaderMarker(leaderMarker, playerTeamPanel);

			// Calculate home character cost
			playerPartyCostCurrent = 0;
			playerPartyCostCurrent = teamSelectionModel.GetHomePartyCost(playerTeamPanel);
			UpdatePartyCost(playerPartyCostCurrent, playerPartyCostAvailable, playerPartyCostValue);

			// Calculate enemy character cost
			int enemyPartyCostCurrent = teamSelectionModel.GetAwayPartyCost(enemyTeamPanel);
			UpdatePartyCost(enemyPartyCostCurrent, enemyPartyCostMaximum, enemyPartyCostValue);

			// Update character list element
			foreach (CharacterListElement.CharacterListElementModel characterListElement in characterListElements)
			{
				// Each element is wrapped on its own, so one failing element is reported without
				// stopping the rest of the list.
				try
				{
					characterListElement.selectable = teamSelectionModel.IsCharListElementSelectable(playerPartyCostCurrent, playerPartyCostAvailable);	
				}
				catch (Exception ex)
				{
					ExceptionMonitor.Report("[MaxParty] MaxParty Not Valid: " + ex.ToString(), ExceptionMonitor.ReportType.Fatal);
				}
			}
			
			hasEddie = false;
			hasLocalCharacter = false;
			foreach (TeamSlot slot in playerTeamPanel.TeamSlots)
			{
				try
				{
					if (slot.IsDisplayingChar)
					{
						if (slot.PlayerCharacterModel.AgentType == AgentType.Player1)
						{
							hasEddie = true;
						}

						if (slot.SlotPlayerType == PlayerType.LocalPlayer)
						{
							hasLocalCharacter = true;
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionMonitor.Report("[LocalChar] PlayerCharacterModel Not Valid: " + ex.ToString(), ExceptionMonitor.ReportType.Fatal);
				}
			}

			bool canBattle = teamSelectionModel.CanBattle(playerPartyCostCurrent, playerPartyCostAvailable);

			// The model's verdict is overridden to false when no Player1 agent or no local
			// character is in the team, or when any item sits in temp or overflow inventory.
			if (!hasEddie || !hasLocalCharacter)
			{
				canBattle = false;
			}
			else if (BlackcombOnlineManager.Instance != null && BlackcombOnlineManager.Instance.Client != null && BlackcombOnlineManager.Instance.Client.InventoryClient != null)
			{
				List<ItemInstanceDTO> overflowedItems = BlackcombOnlineManager.Instance.Client.InventoryClient.GetItemsInTempOrOverflow();
				if (overflowedItems != null && overflowedItems.Count > 0)
				{
					canBattle = false;
				}
			}

			// Set battle button enabled
			battleDisabledBtn.gameObject.SetActive(!canBattle);
			// The real button also needs isTeamDeckSetUp, so during setup canBattle may be true
			// while both buttons are hidden.
			battleBtn.gameObject.SetActive(canBattle && isTeamDeckSetUp);

			// Fallback if the team deck wasn't set up yet.
			if (!battleDisabledBtn.gameObject.activeInHierarchy && ! battleBtn.gameObject.activeInHierarchy)
			{
				battleDisabledBtn.gameObject.SetActive(true);
			}

			// make sure to set battle button collider to be enabled
			Collider collider = battleBtn.GetComponent<Collider>();
			// GetBattleParty turns this collider off, so it is turned back on whenever battling is
			// allowed again.
			if (canBattle && !collider.enabled)
			{
				collider.enabled = true;
			}

			// Set button labels

			teamSelectionModel.SetBattleBtns(ref battleBtnLabel, ref battleDisabledBtnLabel);
		}
		catch (Exception ex)
		{
			// Builds a report naming the null parts; when all three are present, the failure is
			// attributed to the player team panel.
			string mess = string.Empty;

			if (teamSelectionModel == null)
			{
				mess += ", TeamSelectionModel - ";
			}
			if (battleDisabledBtn == null)
			{
				mess += "BtnDisabled - ";
			}
			if (battleBtn == null)
			{
				mess += "Btn";
			}
			if (teamSelectionModel != null && battleDisabledBtn != null && battleBtn != null)
			{
				mess = "PlayerTeamPanel";
			}

			ExceptionMonitor.Report("CheckAbilityToEnterBattle Failed:" + mess + " - " + ex.ToString(), ExceptionMonitor.ReportType.Fatal);
		}
	}

	#region Button Callbacks
	/// <summary>
	/// Callback for info button , bring up messaging for how to play
	/// </summary>
	[RagTagButton("Info_Btn")]
	public void OnInfo()
	{
		ScreenManager.Instance.PushScreen<GenericPopupOne>("INFO_POPUP_TEAM_SELECTION_SCREEN");
	}

	/// <summary>
	/// Callback for disabled battle button to inform players
	/// </summary>
	[RagTagButton("BattleDisabled_Btn")]
	public void OnBattleDisabled()
	{
		// Shows only the first reason that applies, in this order: locked secret, stamina, party
		// cost, missing Eddie, missing local character, overflow. If none applies, nothing is
		// shown.
		if (teamSelectionModel.IsLockedSecret())
		{
			GenericPopupOne popup = ScreenManager.Instance.PushScreen<GenericPopupOne>(null);
			popup.Fill("WARNING_QUESTTYPE_EVENT_SECRET", "TOAST_SHOW_QUESTTYPE_EVENT_SECRET");
		}
		else if (!teamSelectionModel.IsStaminaRequirementFulfilled())
		{
			GenericPopupTwo popup = ScreenManager.Instance.PushScreen<GenericPopupTwo>(null);
			teamSelectionModel.ModifyNeedStaminaPopUp(popup);
		}
		else if (playerPartyCostCurrent > playerPartyCostAvailable)
		{
			GenericPopupOne popup = ScreenManager.Instance.PushScreen<GenericPopupOne>(null);
			popup.Fill("PARTY_NOT_ENOUGH_TITLE", "PARTY_NOT_ENOUGH_MESSAGE");
		}
		else if (!hasEddie)
		{
			GenericPopupOne popup = ScreenManager.Instance.PushScreen<GenericPopupOne>(null);
			popup.Fill("EDDIE_NOT_FOUND_TITLE_MSG", "EDDIE_NOT_FOUND_MSG");
		}
		else if (hasEddie && !hasLocalCharacter)
		{
			GenericPopupOne popup = ScreenManager.Instance.PushScreen<GenericPopupOne>(null);
			popup.Fill("NO_LOCAL_CHARACTER_TITLE_MSG", "NO_LOCAL_CHARACTER_MSG");
		}
		else if (InventoryTools.IsOverflowed)
		{
			PopupHelper.ShowOverflowPopup(() =>
				{
					online.client.services.itemtx.ItemTxClient itemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
					List<ItemInstanceDTO> gachaMachines = itemTxClient.GetItemInstancesByTag((long)ItemTagEnum.GachaMachine) ?? new List<ItemInstanceDTO>(0);

					// If the player owns a gacha machine in slot 2002 or 2000, the overflow popup
					// leads to the gacha screen; otherwise it leads to the local player's
					// inventory.
					if (gachaMachines.Any(x => x.itemSlot_id == 2002 || x.itemSlot_id == 2000))
					{
						ScreenTransitioner.Instance.TransitionToMainScreen<GachaScreen>(null, true);
					}
					else
					{
						ScreenTransitioner.Instance.TransitionToMainScreen<InventoryScreen>(new InventoryScreenPayload { playerType = PlayerType.LocalPlayer }, true);
					}
				});
		}
	}

	/// <summary>
	/// Callback when player chooses the party, and hits the battle button, transition to battle
	/// </summary>
	[RagTagButton("Battle_Btn")]
	public void OnBattle()
	{
		var gameLoader = BlackcombServiceLocator.Get<GameLoader>();
		if (gameLoader != null)
		{
			gameLoader.SetInGamePlay(true);
		}

		// Set before the deck check, so an early return also blocks later back presses.
		isBackCalled = true;

		AudioManager.Instance.StopPlayingBackgroundAudioSFXLoop();

		if (!isTeamDeckSetUp)
			return;

		StartCoroutine(StartBattle());
	}

	private IEnumerator StartBattle()
	{
		//Empty home player party of non-PVE allies if team selection is not for an event world or dungeon
		if (_questType != BlackcombQuestType.EventWorld && _questType != BlackcombQuestType.RegularDungeon)
		{
			BlackcombOnlineManager.Instance.Client.PlayerClient.ClearNonPVEAlliesFromParty();
		}

		// Input is blocked and the party is saved before the VFX delay, so nothing can change the
		// team while the effect plays.
		ScreenManager.Instance.DisableInput();
		BattleParty battleParty = GetBattleParty();
		yield return new WaitForSeconds(delayTimeForVFX);
		battleBtn.gameObject.SetActive(false);
		teamSelectionModel.StartBattle(battleParty.party, battleParty.troopers);
	}

	/// <summary>
	/// Disables the battle button's collider, reads the team from the panel, caches the current
	/// deck tab and its character ids, and builds the party DTO. In APVP the party becomes the
	/// offense team; otherwise it is sent through the player client.
	/// </summary>
	private BattleParty GetBattleParty()
	{
		// Disabled battle functionality btn
		battleBtn.GetComponent<Collider>().enabled = false;

		long?[] charIds;
		RentalTrooperDTO[] troopers;
		PlayerTeamPanel.GetTeamIds(out charIds, out troopers);

		long[] characterIds = PlayerTeamPanel.GetCharacterInstanceIds();
		TeamDecksManager.Instance.UpdateLocalCachedDefaultTeamDeckTab(_questDef, currentTeamDeckTab);
		TeamDecksManager.Instance.UpdateLocalCachedTeamDeck(_questDef, currentTeamDeckTab, characterIds);

		var party = InventoryTools.GetPartyDTO(charIds);

		if (!Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
		{
			BlackcombOnlineManager.Instance.Client.PlayerClient.Update(party);
		}
		else
		{
			Singleton<APVPMatchManager>.Instance.UpdateOffenseTeam(party);
		}

		return new BattleParty { party = party, troopers = troopers };
	}

	[RagTagButton("Back_Btn")]
	public void OnBackButton()
	{
		if (isBackCalled) return;
		isBackCalled = true;

		// The party is saved on back as well, so a team set here carries over, for example to
		// dungeons.
		GetBattleParty(); //set team for back as well, in particular for dungeons
		teamSelectionModel.OnBackButton();
		
		// Decks cached by tab changes and GetBattleParty are saved before both panels are cleared.
		TeamDecksManager.Instance.SaveUpdatedTeamDecks(_questDef);

		playerTeamPanel.Reset();
		enemyTeamPanel.Reset();
	}
	#endregion
	#region Data and List Customization

	private void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so each enable adds a single handler.
		listMenuWidget.OnParameterChange += OnDataSortChange;
		listMenuWidget.OnAnimationStart += OnWidgetAnimationStart;
		listMenuWidget.OnAnimationEnd += OnWidgetAnimationEnd;
	}

	/// <summary>
	/// Scrolling is blocked while the sort widget animates. When it ends, both lists are flagged as
	/// resized so they recompute their layout.
	/// </summary>
	private void OnWidgetAnimationStart()
	{
		EnableScrollers(false);
	}

	private void OnWidgetAnimationEnd()
	{
		EnableScrollers(true);
		teamSelectScrollableList.DimensionsChanged = true;
		trooperSelectScrollableList.DimensionsChanged = true;
	}

	private void EnableScrollers(bool enable)
	{
		teamSelectScrollableList.EnableScroll(enable);
		trooperSelectScrollableList.EnableScroll(enable);
	}

	private void OnDisable()
	{

		StopCoroutine(StaminaCheck());
		if (listMenuWidget != null)
		{
			listMenuWidget.OnParameterChange -= OnDataSortChange;
			listMenuWidget.OnAnimationStart -= OnWidgetAnimationStart;
			listMenuWidget.OnAnimationEnd -= OnWidgetAnimationEnd;
		}
	}
	/// <summary>
	/// Specifies how to sort characters using custom sort functions
	/// </summary>
	public int CharacterSortFunc(CharacterListElement.CharacterListElementModel x, CharacterListElement.CharacterListElementModel y)
	{
		// Chained comparison: each function runs in order and the first non-zero result decides.
		// For example, with the default chain, two characters of the same agent type are ordered
		// by stars, and only equal stars fall through to name.
		if (characterSortFuncs == null)
			throw new Exception("character port sort function is null");

		if (x == null)
			throw new Exception("character table constructor sort function x is null");
		if (y == null)
			throw new Exception("character port sort function y is null");

		for (int i = 0; i < characterSortFuncs.Count; i++)
		{
			if(characterSortFuncs[i] == null)
				throw new Exception("character port sort function at index "+i+" of "+characterSortFuncs.Count + " is null" );

			int result = characterSortFuncs[i](x.pCharModel, y.pCharModel);
			if (result != 0)
				return result;
		}
		return 0;
	}

	/// <summary>
	/// Same chaining as CharacterSortFunc over the fixed trooper chain: availability, stars, level,
	/// then name.
	/// </summary>
	public int TrooperSortFunc(TrooperListElement.TrooperListElementModel x, TrooperListElement.TrooperListElementModel y)
	{
		if (trooperSortFuncs == null)
			throw new Exception("trooper port sort function is null");

		if (x == null)
			throw new Exception("trooper port sort function y x is null");
		if (y == null)
			throw new Exception("trooper port sort y function y is null");
		for (int i = 0; i < trooperSortFuncs.Count; i++)
		{
			if(trooperSortFuncs[i] == null)
				throw new Exception("trooper port sort function at index "+i+" of "+trooperSortFuncs.Count + " is null" );

			int result = trooperSortFuncs[i](x.pCharModel, y.pCharModel);
			if (result != 0)
				return result;
		}

		return 0;
	}
	/// <summary>
	/// Adds sorting functions based on active, non-disabled sort buttons
	/// </summary>
	private void SortAndFilterCharacterData()
	{
		characterSortFuncs.Clear();

		// With sorting active, every parameter adds its ascending or descending comparer in
		// parameter order and disabled ones add nothing. Otherwise agent type ascending, then
		// stars descending, is the default.
		if (listMenuWidget.IsSortActive)
		{
			for (int i = 0; i < characterSortingParams.Length; ++i)
			{
				switch (listMenuWidget.GetState(characterSortingParams[i].sortingValue))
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
		}
		else
		{
			characterSortFuncs.Add(PlayerCharacterViewModel.AgentSorterAsc);
			characterSortFuncs.Add(ItemViewModel.StarsSorterDesc);
		}
		// Name ascending is always appended last as the final tie-breaker.
		characterSortFuncs.Add(ItemViewModel.NameSorterAsc);
        characterListElements.Sort(CharacterSortFunc);
	}

	/// <summary>
	/// Adds sorting functions based on default values
	/// </summary>
	private void SortAndFilterTrooperData()
	{
		trooperSortFuncs.Clear();
		// Available troopers come first, then more stars, higher level, and name.
		trooperSortFuncs.Add(CharacterViewModel.AvailableSorterDesc);
		trooperSortFuncs.Add(ItemViewModel.StarsSorterDesc);
		trooperSortFuncs.Add(CharacterViewModel.LevelSorterDesc);
		trooperSortFuncs.Add(ItemViewModel.NameSorterAsc);
		trooperListElements.Sort(TrooperSortFunc);
	}
	/// <summary>
	/// Sorts and filters characters and troopers when sort button is clicked
	/// </summary>
	private void OnDataSortChange()
	{
		// A sort change reloads both lists, which rebuilds their comparer chains and list
		// elements.
		LoadCharacterList(characterListElements, TEAM_SELECTION_UIPOOL, TEAM_SELECTION_PREFAB, TEAM_SELECTION_FILLER, TeamSelectScrollableList.ListElementType.CHARACTER);
		LoadTrooperList(trooperListElements, TEAM_SELECTION_UIPOOL, TROOPER_SELECTION_PREFAB, TROOPER_SELECTION_FILLER, TeamSelectScrollableList.ListElementType.FRIEND_CHARACTER);
	}

	#endregion

    private void Update()
    {
        // A hardware or system back press takes the same path as the back button, including its
        // repeat guard.
        if(CheckBackButtonPress())
        {
            OnBackButton();
        }    
    }

	/// <summary>
	/// Public so outside code can replace the list that LoadCharacterList sorts and shows.
	/// </summary>
	public void ClearCharacterList()
	{
		characterListElements.Clear();
	}

	public void AddToCharacterList(CharacterListElement.CharacterListElementModel listElement)
	{
		characterListElements.Add(listElement);
	}

	/// <summary>
	/// Moves the boss marker under the given slot's transform and centres it on that slot.
	/// </summary>
	public void SetBossMarker(TeamPanel panel, int slotIndex)
	{
		bossMarker.SetActive(true);
		bossMarker.transform.parent = panel.GetSlotTransform(slotIndex);
		bossMarker.transform.localPosition = Vector3.zero;
	}

	public void ResetBossMarker()
	{
		bossMarker.SetActive(false);
	}
}
