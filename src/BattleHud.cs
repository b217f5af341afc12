using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using PathologicalGames;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// This is one of the procedural scripts used to setup all the ability buttons dynamically in combat.
/// <br />
/// Manages main battle controls: basic attack, guardian, special, etc...
/// </summary>
public partial class BattleHud : MonoBehaviour {
    /* Active ability (aka "primary" or "secondary" buttons): these are equip speciic and will vary depending on the challenger's loadout */
    #region Active Ability Buttons
    /* 
     * Most of these are self explanatory - primary is always basic (when available), secondary will be the Energy skill (leftmost), 
     * and special is the Special.
     * Extras (2 extra energy buttons) are assigned to EnergyAction2 & EnergyAction3
     */
    [RagTag("BasicAttack_Btn")] private BaseBattleHudButton basicAction;
    [RagTag("EnergyAttack1_Btn")] private BaseBattleHudButton energyAction1;
    [RagTag("EnergyAttack2_Btn")] private BaseBattleHudButton energyAction2;
    [RagTag("EnergyAttack3_Btn")] private BaseBattleHudButton energyAction3;
    [RagTag("SpecialAttack_Btn")] private BaseBattleHudButton specialActionBtn;
    [RagTag("Special_ActiveGlow")] private GameObject specialActionBtn_activeGlow;

    [RagTag("EnergyBtns_Grid")] private UIGrid activeAbilitiesGrid;

    public BaseBattleHudButton _passiveButton1 { get { return passiveButton1; } }
    public BaseBattleHudButton _passiveButton2 { get { return passiveButton2; } }
    public BaseBattleHudButton _passiveButton3 { get { return passiveButton3; } }
    public BaseBattleHudButton _basicAction { get { return basicAction; } }
    public BaseBattleHudButton _energyAction1 { get { return energyAction1; } }
    public BaseBattleHudButton _energyAction2 { get { return energyAction2; } }
    public BaseBattleHudButton _energyAction3 { get { return energyAction3; } }
    public BaseBattleHudButton _specialActionBtn { get { return specialActionBtn; } }
    #endregion
    /* End Active Ability Buttons*/

    /* Passive Ability Buttons (small icons at the top of the battle UI) */
    #region Passive Ability Buttons
    
    [RagTag("PassiveAbility1_Btn")] private BaseBattleHudButton passiveButton1;
    [RagTag("PassiveAbility2_Btn")] private BaseBattleHudButton passiveButton2;
    [RagTag("PassiveAbility3_Btn")] private BaseBattleHudButton passiveButton3;
    [RagTag("EnemyPassiveAbility1_Btn")] private BaseBattleHudButton enemyPassiveButton1;
    [RagTag("EnemyPassiveAbility2_Btn")] private BaseBattleHudButton enemyPassiveButton2;
    [RagTag("EnemyPassiveAbility3_Btn")] private BaseBattleHudButton enemyPassiveButton3;

    [RagTag("PassiveAbilitiesWidget")] private UIGrid passiveAbilitiesGrid;

    #endregion
    /* End Passive Ability Buttons*/

    /* These are the references to the container gameObject that houses the buttons/icons; to make it easier to activate/deactivate all the buttons/icons in one call. */
    #region Battle HUD Container Widget's
    
    [RagTag("BattleButtonsWidget")]
    GameObject battleButtonsWidget;
    
    [RagTag("PassiveAbilitiesWidget")]
    GameObject passiveButtonsWidget;

    [RagTag("EnemyPassiveAbilitiesWidget")]
    GameObject enemyPassiveButtonsWidget;
    
    #endregion
    /* End Battle HUD Container Widget's*/

    [SerializeField] private TweenAlpha tweenAlphaSelectATargetLabel;

    [SerializeField] GameObject abilitiesPanel;
    [SerializeField] GameObject userEnergyPanel;
    [SerializeField] GameObject enemyEnergyPanel;

    BlackUnitySim unitySim;
    List<Collider> buttonColliderList = new List<Collider>();

    int activeControls = 0;

    [RagTag("SpecialAttack_Btn")] TweenScale specialActiveTween;

    private readonly List<BaseBattleHudButton> passiveButtonsLeft = new List<BaseBattleHudButton>();
    private readonly List<BaseBattleHudButton> passiveButtonsRight = new List<BaseBattleHudButton>();

    private class AgentPassiveInfo
    {
        public int effectId;
        public bool isActive;
        public int turnsRemaining = 0;

        public AgentPassiveInfo(int effectId)
        {
            this.effectId = effectId;
        }
    }


    private Dictionary<int, List<AgentPassiveInfo>> agentPassiveInfo = new Dictionary<int, List<AgentPassiveInfo>>();
    private Dictionary<string, Tooltip> battleHudToolTip = new Dictionary<string, Tooltip>();

    // Sub systems
    private VisualPlayerAgent agent;

    // Sounds
    public PlayAudioSource onActionButtonClickAudio;
    public PlayAudioSource onActionButtonHoldAudio;
    public PlayAudioSource onActionButtonReleaseAudio;

    [RagTag("TimeShiftVFXTrigger")] private GameObject timeshiftVFXTrigger;

    public BaseBattleHudButton PrimaryActionBtn
    {
        get { return basicAction; }
    }

    public BaseBattleHudButton SecondaryActionBtn
    {
        get { return energyAction1; }
    }

    public BaseBattleHudButton SpecialActionBtn
    {
        get { return specialActionBtn; }
    }

    public GameObject SpecialActionBtn_activeGlow
    {
        get { return specialActionBtn_activeGlow; }
    }

    private bool _buttonsEnabled;
    
    #region Button States

    private bool buttonsEnabled { get { return _buttonsEnabled && CanTriggerAction(); } set { _buttonsEnabled = value; } }

    private bool CanTriggerAction()
    {
        return agent != null && agent.characterAnimator != null && agent.GetSimObject().HasTurn();
    }

    #endregion

    public void Initialize(BlackUnitySim simulator)
    {
        unitySim = simulator;
        HideSelectATargetLabel(true); // By Default, tween the text to Alpha 0
        HideActionButtons();

        // save off all colliders
        buttonColliderList.Add(passiveButton1.GetComponent<Collider>());
        buttonColliderList.Add(basicAction.GetComponent<Collider>());
        buttonColliderList.Add(specialActionBtn.GetComponent<Collider>());
        buttonColliderList.Add(energyAction1.GetComponent<Collider>());
        buttonColliderList.Add(energyAction2.GetComponent<Collider>());
        buttonColliderList.Add(energyAction3.GetComponent<Collider>());

        passiveButtonsLeft.Add(passiveButton1);
        passiveButtonsLeft.Add(passiveButton2);
        passiveButtonsLeft.Add(passiveButton3);

        passiveButtonsRight.Add(enemyPassiveButton1);
        passiveButtonsRight.Add(enemyPassiveButton2);
        passiveButtonsRight.Add(enemyPassiveButton3);            
                
        agentPassiveInfo.Clear();
    }

    #region Widget visibility control

    public void SetActionButtonState(bool enabled)
    {
        buttonsEnabled = enabled;
    }

    /// <summary>
    /// This method is responsible for hide/unhiding all the visible widgets for the battle hud.
    /// All battle HUD widgets are available under the widget container objects below.
    /// </summary>
    public void HideActionButtons()
    {
        // Hide the Battle Buttons Widgets
        battleButtonsWidget.SetActive(false);

        // Hide the Passive Buttons Widgets
        passiveButtonsWidget.SetActive(false);
        enemyPassiveButtonsWidget.SetActive(false);
        
        CloseAllToolTips();
        buttonsEnabled = false;
    }
    
    public void ShowEnemyPassives(bool show)
    {
        enemyPassiveButtonsWidget.SetActive(show);
    }


    /// <summary>
    /// Closes all Tooltips in the Scene
    /// </summary>
    public void CloseAllToolTips()
    {
        foreach (var item in battleHudToolTip)
        {
            item.Value.Close();
        }
        battleHudToolTip.Clear();
    }

    public void ShowActionButtons()
    {
        battleButtonsWidget.SetActive(true);
        passiveButtonsWidget.SetActive(true);
        enemyPassiveButtonsWidget.SetActive(true);

        buttonsEnabled = true;
    }
    #endregion

    #region Action Button Callbacks
    public void OnPrimaryActionClick()
    {
        // Only allow a single click on Basic Attack.  I don't want
        // the user to be able to double tap and energy button.
        if (!buttonsEnabled)
            return;

        buttonsEnabled = false;
        GameplayServiceLocatorHelper.Get<GameplayInputManager>().SelectPrimaryAction();
    }

    public void OnSecondaryActionClick()
    {
        // Only allow a single click on Energy Attack
        // The user can't double tap and energy button.
        if (!buttonsEnabled)
            return;

        buttonsEnabled = false;
        GameplayServiceLocatorHelper.Get<GameplayInputManager>().SelectSecondaryAction();
    }

    /// <summary>
    /// Show select a target panel.
    /// </summary>
    public void ShowSelectATargetLabel()
    {
        tweenAlphaSelectATargetLabel.value = 1;
    }

    /// <summary>
    /// Hide Select a Target Panel.
    /// </summary>
    public void HideSelectATargetLabel(bool instantly = false)
    {
        if(instantly)
            tweenAlphaSelectATargetLabel.value = 0;
        else
            tweenAlphaSelectATargetLabel.PlayForward();

    }

    public void OnSpecialActionClick()
    {
        // Only allow a single click on Special Attack
        // The user can't double tap and energy button.
        if (!buttonsEnabled)
            return;

        buttonsEnabled = false;
        GameplayServiceLocatorHelper.Get<GameplayInputManager>().SelectSpecialAction();
    }

    /// <summary>
    /// Effect Based Action Button
    /// </summary>
    public void EffectActionClickA()
    {
        if (!buttonsEnabled)
            return;

        buttonsEnabled = false;
        GameplayServiceLocatorHelper.Get<GameplayInputManager>().SelectTalismanAction(SimActionType.Extra1);
    }

    /// <summary>
    /// Effect Based Action Button
    /// </summary>
    public void EffectActionClickB()
    {
        if (!buttonsEnabled)
            return;

        buttonsEnabled = false;
        GameplayServiceLocatorHelper.Get<GameplayInputManager>().SelectTalismanAction(SimActionType.Extra2);
    }

    #endregion

    #region Update Abilities

    /// <summary>
    /// Responsible for updating the battle buttons given the currently selected Agent.
    /// </summary>
    /// <param name="agent">Visual agent that is currently selected in gameplay.</param>
    /// <param name="forceUpdate"><b>(OPTIONAL)</b> set to true if the call is made from a system that needs to override other conditions</param>
    public void UpdateActionButtons(VisualPlayerAgent agent, bool forceUpdate = false)
    {
        if (!forceUpdate
            && (this.agent != null && this.agent == agent
                && timePeriod == unitySim.GetCurrentTimePeriod() && !this.agent.GetSimObject().HasTurn()
                || unitySim.GetCurrentTurnPlayerChallenger().controlType != ControlType.Player))
            return;

        this.agent = (agent == null) ? this.agent : agent;
        timePeriod = unitySim.GetCurrentTimePeriod();

        VisualPlayerAgent selectedAllyAgent = null;

        TargetPicker targetPicker = ServiceLocator.Get<GameplayInputManager>().TargetPicker;

        if (targetPicker != null)
            selectedAllyAgent = targetPicker.GetSelectedAllyVisualAgent();

        if (this.agent != null && this.agent.GetSimObject().HasTurn() && this.agent.GetSimObject().currentAction == null)
        {
            if (selectedAllyAgent == null || selectedAllyAgent.GetSimObject().GetObjectId() == this.agent.GetSimObject().GetObjectId())
                UpdateActionButtons(timePeriod, this.agent);
        }
    }
    
    public void RefreshActionButtons()
    {
        if (agent == null)
            return;

        UpdateActionButtons(timePeriod, agent);
    }


    public void OnTimeShift(VisualPlayerAgent agent)
    {
        UpdateActionButtons(agent);

        CloseAllToolTips();
        
        DisplayTimeShiftVFX();
    }

    void UpdateActionButtons(SimTimePeriods timePeriod, VisualPlayerAgent agent)
    {
        activeControls = 0;

        /* Passive Button Data Setup*/
        UpdatePassiveAbilities(agent);

        /* Active Button Data Setup*/ 
        UpdateActionButton(basicAction, OnPrimaryActionClick, SimActionType.Basic, timePeriod, agent);
        UpdateActionButton(energyAction1, OnSecondaryActionClick, SimActionType.Energy, timePeriod, agent);
        UpdateActionButton(specialActionBtn, OnSpecialActionClick, SimActionType.Special1, timePeriod, agent);

        // Talisman Abilities may be assigned Energy Buttons so using same code to populate ability data
        UpdateActionButton(energyAction2, EffectActionClickA, SimActionType.Extra1, timePeriod, agent);
        UpdateActionButton(energyAction3, EffectActionClickB, SimActionType.Extra2, timePeriod, agent);

        // Reposition the Active Ability Buttons in alignment with which buttons are visible
        activeAbilitiesGrid.enabled = true;

        // Reposition the Passive Ability Buttons in alignment with which buttons are visible
        passiveAbilitiesGrid.enabled = true;
    }

    void ShowToolTip(string title, string content, Vector3 position, int offsetX, int offsetY)
    {
        if (!battleHudToolTip.ContainsKey(title))
        {
            var tooltip = PoolManager.Pools[Lang.Run("Popups", 7718)].Spawn(Lang.Run("Popups", 8710), transform).GetComponent<Tooltip>();
            battleHudToolTip.Add(title, tooltip);
            var spawnPool = PoolManager.Pools[Lang.Run("Popups", 9228)];
            var panel = GetComponentInParent<UIPanel>();
            tooltip.Configure(title,
                content,
                position,
                offsetX,
                offsetY,
                spawnPool,
                panel.depth);
        }
    }

    void CloseToolTip(string title)
    {
        if (battleHudToolTip.ContainsKey(title))
        {
            battleHudToolTip[title].Close();
            battleHudToolTip.Remove(title);
        }
    }

    /// <summary>
    /// Responsible for updating the battle button given the abilityType it represents.
    /// </summary>
    /// <param name="actionButton">ActionButton being assigned the data.</param>
    /// <param name="onClickAction">The Action to be triggered on click.</param>
    /// <param name="actionType">This action's SimActionType</param>
    /// <param name="timePeriod">The current Simulation Time Period.</param>
    /// <param name="agent">Visual Agent that has control of the current Battle HUD buttons.</param>
    void UpdateActionButton(BaseBattleHudButton actionButton, Action onClickAction, SimActionType actionType,
        SimTimePeriods timePeriod, VisualPlayerAgent agent)
    {
        SimTunableObject sto;
        TryGetSimTunableObject(agent, actionType, out sto);

        if (sto != null)
        {
            var aModel = new AbilityViewModel(sto.id);

            // Check if the agent can Afford this action.
            bool affordAction = agent.GetSimObject().CanAffordAction(unitySim.SimManager, (sto as SimActionBehaviour));

            // We disable passives and passive abilities based on conditional requirements in the Blackcomb.
            bool isDisabled = HasDisablingEffects(agent, aModel.Id);
               
            // Set the Click Action
            actionButton.Configure(aModel, () =>
            {
                // Play an SFX if one is attached to this instance on click.
                if (onActionButtonClickAudio != null)
                    onActionButtonClickAudio.TriggerAudio();

                onClickAction();
            });


            actionButton.OnHoldAction = (offsetX, offsetY) =>
            {
                // Play an SFX if one is attached to this instance on hold.
                if (onActionButtonHoldAudio != null)
                    onActionButtonHoldAudio.TriggerAudio();

                ShowToolTip(aModel.Name,
                    aModel.Description,
                    actionButton.transform.position,
                    offsetX,
                    offsetY);
            };
            
            actionButton.OnReleaseAction = () =>
            {
                // Play an SFX if one is attached to this instance on release.
                if (onActionButtonReleaseAudio != null)
                    onActionButtonReleaseAudio.TriggerAudio();

                CloseToolTip(aModel.Name);
            };

            actionButton.Enable(affordAction && !isDisabled);
            actionButton.Lock(isDisabled);
            actionButton.Show(true);

            activeControls++;
        }
        else
        {
            actionButton.Show(false);
        }
    }

    private bool HasDisablingEffects(VisualPlayerAgent agent, long actionId)
    {
        return agent.simObject.HasActiveEffectWithParams((effect) =>
        {
            SimSealAbilityBehaviour sealedEffect = effect as SimSealAbilityBehaviour;
            if (sealedEffect != null && sealedEffect.mySealedAbilityId == actionId)
                return true;
            return false;
        });
    }

    void TryGetSimTunableObject(VisualPlayerAgent agent, SimActionType actionType, out SimTunableObject sto)
    {
        sto = null;

        // Get the Action for the current agent
        if (agent == null || agent.GetSimObject() == null || agent.GetSimObject().GetObjectId() == -1)
            return;        

        int agentActionId = unitySim.GetAgentActionId(agent.GetSimObject().GetObjectId(), actionType, timePeriod); 

        if (agentActionId < 1)
        {
            return;
        }

        EventBehaviourScriptableObject ebso =
            (EventBehaviourScriptableObject)
                TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(agentActionId);

        if (ebso == null)
        {
            return;
        }

        sto = ebso.GetTunableObject();
    }

    private List<BaseBattleHudButton> GetChallengerPassiveButtons(VisualPlayerAgent agent)
    {
        return agent.simObject.faction == FactionType.Team1
            ? passiveButtonsLeft
            : passiveButtonsRight;
    }

    private List<AgentPassiveInfo> GetAgentPassiveInfoList( VisualPlayerAgent agent)
    {
        List<AgentPassiveInfo> ret = null;
        var agentID = agent.GetSimObject().GetObjectId();
        if (!agentPassiveInfo.TryGetValue(agentID, out ret))
        {
            ret = new List<AgentPassiveInfo>();
            agentPassiveInfo.Add(agentID, ret);
        }
        return ret;
    }

    private AgentPassiveInfo GetAgentPassiveInfo(VisualPlayerAgent agent, int effectId)
    {
        var infoList = GetAgentPassiveInfoList(agent);

        var ret = infoList.FirstOrDefault(x => x.effectId == effectId);
        if (ret == null)
        {
            ret = new AgentPassiveInfo(effectId);
            infoList.Add(ret);
        }

        return ret;
    }

    public void UpdatePassiveTurnsRemaining(VisualPlayerAgent agent, EventBehaviourScriptableObject ebso, int effectInstanceId, int turnsRemaining)
    {
        var id = ebso.GetTunableObject().id;
        var info = GetAgentPassiveInfo(agent, id);
        info.turnsRemaining = turnsRemaining;
        RefreshPassiveIcon(agent, id);
    }

    public void RefreshPassiveIcon(VisualPlayerAgent agent, int effectId)
    {
        var info = GetAgentPassiveInfo(agent, effectId);

        var challengerButtons = GetChallengerPassiveButtons(agent);
        var button = challengerButtons.FirstOrDefault(x => x.Model != null && x.Model.Id == effectId);
        if (button != null)
        {
            var msg = info.turnsRemaining > 0 ? info.turnsRemaining.ToString() : string.Empty;
            button.SetContextualValueLabel(msg);
        }
    }

    public void UpdatePassiveAbilities(VisualPlayerAgent agent)
    {
        var passives = agent.simObject.GetPassives(unitySim.SimManager);

        var passiveButtons = GetChallengerPassiveButtons(agent);

        for (int i = 0; i < passiveButtons.Count; i++)
        {
            var button = passiveButtons[i];
            if (button != null)
            {
                button.Show(false);
            }
        }

        int p = 0;
        foreach (var passiveKvp in passives)
        {
            if (p >= passiveButtons.Count)
                continue;

            var passiveButton = passiveButtons[p++];
            var effectId = passiveKvp.Key;
            var isActive = passiveKvp.Value;

            UpdatePassiveAbility(agent, passiveButton, effectId, isActive);
            RefreshPassiveIcon(agent, effectId);
        }
    }

    void UpdatePassiveAbility(VisualPlayerAgent agent, BaseBattleHudButton button, int effectId, bool isActive)
    {
        var info = GetAgentPassiveInfo(agent, effectId);
        info.isActive = isActive;

        var aModel = new AbilityViewModel(effectId);

        activeControls++;

        button.Show(true);
        button.Enable(true);

        button.Configure(aModel, null);

        button.OnHoldAction = (offsetX, offsetY) =>
        {
            // Play an SFX if one is attached to this instance on hold.
            if (onActionButtonHoldAudio != null)
                onActionButtonHoldAudio.TriggerAudio();

            ShowToolTip(aModel.Name,
                aModel.Description,
                button.transform.position,
                offsetX,
                offsetY);
        };

        button.OnReleaseAction = () =>
        {
            // Play an SFX if one is attached to this instance on release.
            if (onActionButtonReleaseAudio != null)
                onActionButtonReleaseAudio.TriggerAudio();

            CloseToolTip(aModel.Name);
        };
        
    }
    #endregion

    #region TimeShift VFX

    /// <summary>
    /// Display TimeShift VFX - briefly activates the VFX trigger object for one frame.
    /// </summary>
    private void DisplayTimeShiftVFX()
    {
        StartCoroutine(DisplayVFXCoroutine());
    }

    IEnumerator DisplayVFXCoroutine()
    {
        timeshiftVFXTrigger.SetActive(true);

        // Wait until end of frame so all child-parent gameObjects can activate before we attempt to disable them.
        yield return new WaitForEndOfFrame();

        timeshiftVFXTrigger.SetActive(false);
    }

    #endregion
}
