/*
 * Switches an inventory view between four tabs (stats, skills, talismans, costumes) for one player
 * model. Configure stores the model and enables the costume tab only for one agent type. It then
 * reconfigures whichever panels are already visible, and opens the stats tab when none is. Each
 * tab click ignores a repeat of the current state, then calls a Set…State method. That method
 * records the state, resets every tab sprite, calls DisablePanel on all four panels through
 * DeactivateAllStates, and turns on only the chosen panel. After each switch the talisman
 * notification is refreshed and a tutorial event is sent.
 */
using JsonFx.Json;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
///     handles inventory tab for viewing character stats or skills
/// </summary>
public partial class InventoryCharacterPanel : MonoBehaviour {
    //panels
    [RagTag("PlayerBasicInfo")]
    private PlayerBasicInfo playerBasicInfo;

    [RagTag("CharacterStats")]
    private CharacterStatsPanel characterStatsPanel;

    /// <summary>
    /// The same tag binds both the panel component and its GameObject; the GameObject's activeSelf
    /// is what Configure tests to tell which tab is currently showing.
    /// </summary>
    [RagTag("CharacterStats")]
    private GameObject characterStatsPanelGO;

    [RagTag("SkillStats")]
    private InventorySkillStatsPanel skillsPanel;

    [RagTag("SkillStats")]
    private GameObject skillsPanelGO;

    [RagTag("TalismanPanel")]
    private TalismanPanel talismanPanel;

    [RagTag("TalismanPanel")]
    private GameObject talismanPanelGO;

    [RagTag("CostumePanel")]
    private CostumePanel costumePanel;

    [RagTag("CostumePanel")]
    private GameObject costumePanelGO;

    [RagTag("NewTalismanNotificationLabel")]
    private NewItemNotificationWidget newTalismanNotificationLabel;

    //states
    private const string activeTabSprite = "sl_graphic_tab_active";
    /// <summary>
    /// Sprite names swapped onto a tab button's normalSprite: the active one for the selected tab,
    /// the inactive one for every tab in DeactivateAllStates.
    /// </summary>
    private const string inactiveTabSprite = "sl_graphic_tab";

    [RagTag("Stats_Btn")]
    private UIButton statsButton;

    [RagTag("Skills_Btn")]
    private UIButton skillsButton;

    [RagTag("Talisman_Btn")]
    private UIButton talismanButton;

    [RagTag("Costumes_Btn")]
    private UIButton costumesButton;

    /// <summary>
    /// Set only by Configure and read by every Set…State method and by UpdateTalismanNotification,
    /// so Configure must run before any tab is opened or the label is updated.
    /// </summary>
    private PlayerCharacterViewModel pModel;
    private InventoryScreen inventoryScreen;

    /// <summary>
    /// Looked up through the ServiceLocator on first use and cached; the lookup is retried on each
    /// access while it still returns null.
    /// </summary>
    public InventoryScreen InventoryScreen {
        get {
            if (inventoryScreen == null) {
                inventoryScreen = ServiceLocator.Get<InventoryScreen>();
            }

            return inventoryScreen;
        }
    }

    public TalismanPanel TalismanPanel {
        get {
            return talismanPanel;
        }
    }

    private void Awake() {
        // Starting at NONE means the first click on any tab is never skipped by the click
        // handlers' equality guard.
        CurrentState = State.NONE;
    }

    public void Configure(PlayerCharacterViewModel pModel) {
        this.pModel = pModel;
        //talismans
        newTalismanNotificationLabel.gameObject.SetActive(pModel.isLocal);

        //costumes
        if (pModel.AgentType != AgentMode.BurtonSnb)
        {
            costumesButton.isEnabled = false;
        }
        else
        {
            costumesButton.isEnabled = true;
        }
        //configure player stats panel
        if (characterStatsPanelGO.activeSelf) {
            characterStatsPanel.Configure(pModel);
        }

        //configure skills panel
        if (skillsPanelGO.activeSelf) {
            SetupSkillsPanel(this.InventoryScreen.isLocalInspect);
        }

        //configure the player basic info
        if (playerBasicInfo.gameObject.activeSelf) {
            playerBasicInfo.Configure(pModel);
        }

        //configure the talisman panel
        if (talismanPanel.gameObject.activeSelf) {
            talismanPanel.Configure(pModel);
        }

        //specifically for those players who can't see costumes for now
        if (pModel.AgentType != AgentMode.BurtonSnb && costumePanelGO.activeSelf) {
            DeactivateAllStates();
        }

        //display first load settings if nothing is showing
        bool stateActive = characterStatsPanelGO.activeSelf || skillsPanelGO.activeSelf || talismanPanelGO.activeSelf || costumePanelGO.activeSelf;
        if (!stateActive) {
            OnClickStats();
        }

        UpdateTalismanNotification();
    }

    [RagTagButton("Stats_Btn")]
    public void OnClickStats() {
        // Clicking the tab that is already current does nothing, so the panel is not reconfigured
        // and no tutorial event is sent.
        if (CurrentState == State.STATS)
            return;

        SetStatsState();
        UpdateTalismanNotification();

        SendTutorialEvent();
    }
    [RagTagButton("Skills_Btn")]
    public void OnClickSkills() {
        if (CurrentState == State.SKILLS)
            return;

        SetSkillsState();
        UpdateTalismanNotification();

        SendTutorialEvent();
    }
    [RagTagButton("Talisman_Btn")]
    public void OnClickTalisman() {
        if (CurrentState == State.TALISMAN)
            return;

        SetTalismanState();
        UpdateTalismanNotification();

        SendTutorialEvent();
    }
    [RagTagButton("Costumes_Btn")]
    public void OnClickCostumes() {
        if (CurrentState == State.COSTUMES)
            return;

        SetCostumeState();
        UpdateTalismanNotification();

        SendTutorialEvent();
    }

    /// <summary>
    /// Sends the string form of CurrentState with the UI_OPEN_TAB key, so it must be called after
    /// the new state is set.
    /// </summary>
    private void SendTutorialEvent() {
        BlackcombTutorialManager btm = ServiceLocator.Get<BlackcombTutorialManager>();
        btm.SendTutorialEvent(TutorialKeys.UI_OPEN_TAB, CurrentState.ToString());
    }

    public void UpdateTalismanNotification() {
        //update the new talisman label
        if (newTalismanNotificationLabel != null) {
            newTalismanNotificationLabel.UpdateLabel(pModel.isLocal);
        }
    }

    /// <summary>
    /// Only the talisman tab is rebuilt, by rerunning SetTalismanState to reconfigure its panel
    /// with the stored model; any other current tab is left as it is.
    /// </summary>
    public void Refresh() {
        if (CurrentState == State.TALISMAN) {
            SetTalismanState();
        }

    }

    /// <summary>
    /// Only the stats panel's evolve notification is refreshed, whichever tab is currently showing.
    /// </summary>
    public void OnReturn(UIScreen fromScreen) {
        characterStatsPanel.RefreshEvolveNotification();
    }


    public void SetStatsState() {
        CurrentState = State.STATS;

        // The reset runs after the state is recorded but before this tab's sprite and panel are
        // turned on, so it does not undo the new selection.
        DeactivateAllStates();

        statsButton.normalSprite = activeTabSprite;

        characterStatsPanelGO.SetActive(true);
        characterStatsPanel.Configure(pModel);

        playerBasicInfo.gameObject.SetActive(true);
        playerBasicInfo.Configure(pModel);

        // The stats tab checks InventoryScreen for null before showing the character list; the
        // skills tab calls it directly.
        if (InventoryScreen != null)
        {
            InventoryScreen.DisplayList(InventoryItemsScrollableList.ListElementType.CHARACTER, false, false);
        }
    }

    public void SetSkillsState() {
        CurrentState = State.SKILLS;

        DeactivateAllStates();

        skillsButton.normalSprite = activeTabSprite;

        skillsPanelGO.SetActive(true);
        SetupSkillsPanel( this.InventoryScreen.isLocalInspect );

        // The basic info block is hidden for the skills and talisman tabs and shown for the stats
        // and costume tabs.
        playerBasicInfo.gameObject.SetActive(false);

        this.InventoryScreen.DisplayList(InventoryItemsScrollableList.ListElementType.CHARACTER, false, false);
    }

    private void SetupSkillsPanel( bool isLocal )
    {
        // A local inspection takes the unlock flags from the online player record, and a remote
        // one takes them from the payload's user metadata. Either way the panel gets the negated
        // flags, so an unlocked set arrives as false.
        if (isLocal)
        {
            skillsPanel.Configure(pModel, !BlackcombOnlineManager.Instance.Client.PlayerClient.Player.pastAbilitiesUnlocked,
                                          !BlackcombOnlineManager.Instance.Client.PlayerClient.Player.futureAbilitiesUnlocked);
        }
        else
        {
            string pastUnlockedKey = "remotePastAbilitiesUnlocked";
            string futureUnlockedKey = "remoteFutureAbilitiesUnlocked";

            var meta = InventoryScreen.Payload.userInfo.meta;
            // Both keys are read with the indexer and parsed as JSON booleans, so the remote
            // metadata is expected to contain both entries.
            bool pastUnlocked = JsonReader.Deserialize<bool>(meta[pastUnlockedKey]);
            bool futureUnlocked = JsonReader.Deserialize<bool>(meta[futureUnlockedKey]);

            skillsPanel.Configure(pModel, !pastUnlocked, !futureUnlocked);
        }
    }

    public void SetTalismanState() {
        CurrentState = State.TALISMAN;

        DeactivateAllStates();

        talismanButton.normalSprite = activeTabSprite;

        talismanPanelGO.SetActive(true);
        talismanPanel.Configure(pModel);

        playerBasicInfo.gameObject.SetActive(false);
    }

    public void SetCostumeState() {
        CurrentState = State.COSTUMES;

        DeactivateAllStates();

        costumesButton.normalSprite = activeTabSprite;

        // The costume panel is only activated here; unlike the other tabs it is not configured
        // with the model.
        costumePanelGO.SetActive(true);

        playerBasicInfo.gameObject.SetActive(true);
        playerBasicInfo.Configure(pModel);
    }

    private void DeactivateAllStates() {
        statsButton.normalSprite = inactiveTabSprite;
        skillsButton.normalSprite = inactiveTabSprite;
        talismanButton.normalSprite = inactiveTabSprite;
        costumesButton.normalSprite = inactiveTabSprite;

        talismanPanel.DisablePanel();
        characterStatsPanel.DisablePanel();
        skillsPanel.DisablePanel();
        costumePanel.DisablePanel();
    }
}
