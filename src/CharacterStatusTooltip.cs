/*
 * Shows a tooltip panel for one character: its name, class, description and icon, a percent change
 * per stat, and a scrollable list of active match modifiers, buffs and debuffs. Configure is the
 * entry point; it resets per-use state and loads the modifier definitions for the character's side
 * into the modifiers array. SetStatsInfo then turns those into stat labels, and the SetStatusTable
 * coroutine spawns one pooled CharacterStatusElement per modifier or qualifying effect. The panel
 * stays invisible until that coroutine has laid out the grids. Close, reached from the close
 * button or Escape, despawns the spawned elements and then the tooltip itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using PathologicalGames;

using TalviNia;
using TalviNia.Tags;

public class CharacterStatusTooltip : MonoBehaviour
{
    [RagTag("Title_Label")]
    UILabel titleLabel;
    [RagTag("Class_Label")]
    UILabel classLabel;
    [RagTag("Description_Label")]
    UILabel descriptionLabel;
    [RagTag("Class_Sprite")]
    UISprite classIcon;
    [RagTag("HP_Value")]
    UILabel hpVLabel;
    [RagTag("Attack_Value")]
    UILabel attackVLabel;
    [RagTag("Defense_Value")]
    UILabel defVLabel;
    [RagTag("AP_Value")]
    UILabel apVLabel;
    [RagTag("MR_Value")]
    UILabel mrVLabel;
    [RagTag("SP_Value")]
    UILabel spVLabel;
    [RagTag("Status_Label")]
    UILabel statusLabel;
    [RagTag("None_Label")]
    GameObject noneLabel;
    [RagTag("Status_Table")]
    UITable statusTable;
    /// <summary>
    /// Carries the same tag string as statusTable.
    /// </summary>
    [RagTag("Status_Table")]
    UIScrollView statusScrollView;
    [RagTag("Modifier_Grid")]
    UIGrid modGrid;
    [RagTag("Modifier_Container")]
    GameObject modContainer;
    [RagTag("Buff_Grid")]
    UIGrid buffGrid;
    [RagTag("Buff_Container")]
    GameObject buffContainer;
    [RagTag("Debuff_Grid")]
    UIGrid debuffGrid;
    [RagTag("Debuff_Container")]
    GameObject debuffContainer;
    [RagTag("ItemView")]
    ItemView itemView;

    UIPanel panel;

    VisualPlayerAgent vAgent;

    SpawnPool spawnPool;

    /// <summary>
    /// Every element spawned by ConfigureStatusIndicator; Close despawns them and clears the list.
    /// </summary>
    List<CharacterStatusElement> characterStatus = new List<CharacterStatusElement>();

    /// <summary>
    /// SetStatsInfo treats slot i as the modifier of type i (matched against TypesOfModifier
    /// values); a null slot means no modifier for that slot.
    /// </summary>
    SimModifierDefinition[] modifiers;

    /// <summary>
    /// Set by SetStatusTable and AddEffect when an element lands in the matching grid; together
    /// they decide which containers and which of the table or None label are shown.
    /// </summary>
    bool hasMod = false;
    bool hasBuff = false;
    bool hasDebuff = false;

    /// <summary>
    /// Counts only the buffs and debuffs added by AddEffect, not match modifiers; SetStatusTable
    /// substitutes it into the STR_MODIFIER_NUMBER string.
    /// </summary>
    int modifierNum = 0;

    /// <summary>
    /// Only hides the modifier container; modifier elements are still spawned and hasMod still
    /// counts toward showing the status table.
    /// </summary>
    bool showModifiersOverride = true;

    /// <summary>
    /// Stat values are percentages where 100 means unchanged.
    /// </summary>
    const int BASE_PERCENT = 100;
    const string GREY_COLOR = "[B7B7B7FF]";

    void Update()
    {
        // TryHandleBackButton is called only when input is enabled and Escape was pressed this
        // frame; if it returns true the tutorial has taken the key and the tooltip stays open.
        if (ScreenManager.Instance.InputEnabled && Input.GetKeyDown(KeyCode.Escape) && !ServiceLocator.Get<BlackcombTutorialManager>().TryHandleBackButton())
        {
            Close();
        }
    }

    public void Configure(VisualPlayerAgent visualAgent, SpawnPool pool, bool showModifiers)
    {
        transform.localPosition = Vector3.zero;
        panel = gameObject.GetComponent<UIPanel>();
        // Kept invisible until SetStatusTable finishes its layout passes and sets alpha back to 1.
        panel.alpha = 0f;

        vAgent = visualAgent;
        spawnPool = pool;

        // Reset on each Configure because Close returns this tooltip to the pool for reuse.
        hasMod = false;
        hasBuff = false;
        hasDebuff = false;

        modifierNum = 0;

        // A fresh ten-slot array each time, so modifiers from a previous character never carry
        // over.
        modifiers = new SimModifierDefinition[10];

        showModifiersOverride = showModifiers;

        CharacterViewModel cViewModel = new CharacterViewModel(visualAgent.GetSimObject().primaryCharacterDefinition);
        itemView.Configure(cViewModel, null, null);

        titleLabel.text = cViewModel.Name;
        classLabel.text = LocManager.Instance.GetLocString(this.GetClassName(cViewModel.Class));
        descriptionLabel.text = cViewModel.Description;
        classIcon.spriteName = UIConstants.classIcons[cViewModel.Class];

        // Team1 characters read Agent1 modifiers; every other faction reads Agent2.
        SimModifierTarget target = vAgent.simObject.faction == FactionType.Team1 ? SimModifierTarget.Agent1 : SimModifierTarget.Agent2;

        SimModifierHelper modifierHelper = null;
        // APVP start info is used whenever APVP is enabled, except in the DefenseTest state, which
        // falls back to the regular match start info.
        if (Singleton<APVPMatchManager>.Instance.IsAPVPEnabled && Singleton<APVPMatchManager>.Instance.MatchState != APVPMatchManager.APVPMatchState.DefenseTest)
            modifierHelper = BlackcombOnlineManager.Instance.Client.APVPClient.APVPMatchStartInfo.activeModifiers;
        else
            modifierHelper = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.activeModifiers;

        if (modifierHelper != null)
        {
            int[] activeModIds = modifierHelper.GetActiveModifiersId(target);
            for (int i = 0; i < activeModIds.Length; i++)
            {
                // An id of 0 leaves the slot null; any other id is looked up, and a result that is
                // not a SimModifierDefinition also becomes null through the as cast.
                modifiers[i] = activeModIds[i] == 0 ? null : GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Modifier, activeModIds[i]) as SimModifierDefinition;
            }
        }
        

        // Both steps read modifiers, so they must run after the loop above has filled it.
        SetStatsInfo();
        StartCoroutine(SetStatusTable());

        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("CharInfoTooltip_Show", visualAgent.simObject.GetObjectId().ToString());
    }

    void SetStatsInfo()
    {
        for (int i = 0; i < modifiers.Length; i++)
        {
            // Value acts as a multiplier: 1.2 gives 1.2 * 100 - 100 = 20 after ToInt, and an empty
            // slot contributes 0.
            int modStat = (modifiers[i] == null) ? 0 : (((modifiers[i].Value * BASE_PERCENT) - BASE_PERCENT).ToInt());
            int overallStat = 0;
            UILabel label = null;

            // HP shows only the modifier part; the other five stats also add the character's
            // current modifier minus 100. For example, a Value of 1.2 with currentAttackModifier
            // 110 gives 20 + 10 = 30, shown as +30%. Slots with no matching case set no label.
            switch (i)
            {
                case (int)SimModifierDefinition.TypesOfModifier.HPModifier:
                    label = hpVLabel;
                    break;
                case (int)SimModifierDefinition.TypesOfModifier.AttackModifier:
                    overallStat = vAgent.simObject.currentAttackModifier - BASE_PERCENT;
                    label = attackVLabel;
                    break;
                case (int)SimModifierDefinition.TypesOfModifier.DefenseModifier:
                    overallStat = vAgent.simObject.currentDefenseModifier - BASE_PERCENT;
                    label = defVLabel;
                    break;
                case (int)SimModifierDefinition.TypesOfModifier.APModifier:
                    overallStat = vAgent.simObject.currentApModifier - BASE_PERCENT;
                    label = apVLabel;
                    break;
                case (int)SimModifierDefinition.TypesOfModifier.MagicResistModifier:
                    overallStat = vAgent.simObject.currentMagicResistModifier - BASE_PERCENT;
                    label = mrVLabel;
                    break;
                case (int)SimModifierDefinition.TypesOfModifier.SpModifier:
                    overallStat = vAgent.simObject.currentSpModifier - BASE_PERCENT;
                    label = spVLabel;
                    break;
                default:
                    break;
            }

            if (label != null)
            {
                label.text = FormatStat(modStat + overallStat);
            }
        }
    }

    /// <summary>
    /// Only positive values get an explicit plus sign, so 30 becomes +30% while 0 and -15 print as
    /// 0% and -15%.
    /// </summary>
    string FormatStat(int stat)
    {
        if (stat > 0)
        {
            return string.Format("+{0}%", stat);
        }
        else if (stat == 0)
        {
            return string.Format("{0}%", stat);
        }
        else
        {
            return string.Format("{0}%", stat);
        }
    }

    public IEnumerator SetStatusTable()
    {
        SimModifierDefinition[] mods = modifiers;

        // Each non-null modifier slot becomes one element in the modifier grid, titled with its
        // localized name.
        for (int i = 0; i < mods.Length; i++)
        {
            SimModifierDefinition mod = mods[i];
            if (mod != null)
            {
                hasMod = true;
                ConfigureStatusIndicator(modGrid.transform, mod.icon, LocManager.Instance.GetLocString(mod.locDescription), LocManager.Instance.GetLocString(mod.locName));
            }
        }
        // Ids already listed; a later active effect with the same id is skipped, so only the first
        // one with a given id is shown.
        List<long> addedEffects = new List<long>();

        List<SimEffectBehaviour> activeEffect = vAgent.simObject.GetActiveEffects();

        for (int i = 0; i < activeEffect.Count; i++)
        {
            if (addedEffects.Contains(activeEffect[i].id))
            {
                continue;
            }
            else
            {
                addedEffects.Add(activeEffect[i].id);
            }
            
            AddEffect(activeEffect[i]);
        }

        bool hasStatus = hasMod || hasBuff || hasDebuff;

        statusTable.gameObject.SetActive(hasStatus);

        noneLabel.SetActive(!hasStatus);

        statusLabel.text = LocManager.Instance.GetSubstitutedLocString("[STR_MODIFIER_NUMBER]", new string[] { "X" }, new object[] { modifierNum });

        if (hasStatus)
        {
            modContainer.SetActive(hasMod && showModifiersOverride);
            buffContainer.SetActive(hasBuff);
            debuffContainer.SetActive(hasDebuff);

            // The grids reposition first, and the 0.1 s waits give them time before the table
            // stacks them and before the panel is revealed.
            modGrid.repositionNow = true;
            buffGrid.repositionNow = true;
            debuffGrid.repositionNow = true;

            statusScrollView.ResetPosition();

            yield return new WaitForSeconds(0.1f);

            statusTable.repositionNow = true;

            yield return new WaitForSeconds(0.1f);
        }

        // Reached with or without statuses; with none, only the None label is visible.
        panel.alpha = 1f;

    }

    /// <summary>
    /// An effect is listed only when its UI linkage is agent-type based or agent damage, it has
    /// turns left or an infinite lifetime, and its category is Buff or Defense (buff grid) or
    /// Debuff or Condition (debuff grid). Anything else leaves grid null and adds nothing.
    /// </summary>
    void AddEffect(SimEffectBehaviour effect)
    {
        Transform grid = null;
        int duration = 0;

        EventBehaviourScriptableObject data = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(effect.id) as EventBehaviourScriptableObject;

        // use activation duration if exists
        if (data.assetLinkage.type == UIAssetLinkage.UIAssetLinkageType.AgentTypeBasedLinkage || data.assetLinkage.type == UIAssetLinkage.UIAssetLinkageType.AgentDamageLinkage)
        {
            duration = effect.activationDuration;
            if (duration > 0 || effect.hasInfiniteLifetime)
            {
                if (effect.effectCategory == "Buff" || effect.effectCategory == "Defense")
                {
                    modifierNum++;

                    hasBuff = true;
                    grid = buffGrid.transform;
                }
                else if (effect.effectCategory == "Debuff" || effect.effectCategory == "Condition")
                {
                    modifierNum++;

                    hasDebuff = true;
                    grid = debuffGrid.transform;
                }
            }
        }

        if (grid != null)
        {
            SimTunableObject statusEffect = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Effects, effect.id);

            string spriteName = data.assetLinkage.agentTypeBasedUILinkage.agentTypeSpriteUILinkage.spriteName;
            string description = LocManager.Instance.GetLocString(statusEffect.locDescription);
            string title = string.Empty;

            // duration is positive only for timed effects, so an infinite-lifetime effect with 0
            // turns gets the permanent suffix; with 3 turns the title is the name, " - ", then the
            // remaining-turn string with X = 3.
            if (duration > 0)
            {
                title = LocManager.Instance.GetLocString(statusEffect.locName) + " - " + LocManager.Instance.GetSubstitutedLocString("[STR_REMAINING_TURN_NUM]", new string[] { "X" }, new object[] { duration.ToString() }); ;
            }
            else
            {
                title = LocManager.Instance.GetLocString(statusEffect.locName) + " - " + LocManager.Instance.GetLocString("[STR_STATUS_PERMANENT]");
            }

            ConfigureStatusIndicator(grid, spriteName, description, title);
        }
    }

    void ConfigureStatusIndicator(Transform grid, string spriteName, string description, string title)
    {
        // Elements come from the same pool as the tooltip and are parented to the given grid, then
        // placed at the grid origin at unit scale before the grid repositions them.
        CharacterStatusElement element = spawnPool.Spawn("CharacterStatusElement", grid).GetComponent<CharacterStatusElement>();
        element.Configure(spriteName, description, title);
        element.transform.localPosition = Vector3.zero;
        element.transform.localScale = Vector3.one;

        // reset bounds
        element.gameObject.SetActive(false);
        element.gameObject.SetActive(true);

        characterStatus.Add(element);
    }

    [RagTagButton("Close_Btn")]
    public void Close()
    {
        // Clearing the list after despawning keeps a second Close from despawning the same
        // elements again.
        for (int i = 0; i < characterStatus.Count; i++)
        {
            spawnPool.Despawn(characterStatus[i].transform);
        }
        characterStatus.Clear();

        // Without a pool the tooltip is only deactivated.
        if (spawnPool != null)
        {
            spawnPool.Despawn(transform);
        }
        else
        {
            gameObject.SetActive(false);
        }

        //Enable Battle HUD Settings Widget
        GameplayScreen gameplayScreen = BlackcombServiceLocator.Get<GameplayScreen>();
        gameplayScreen._settingsWidget.clickBlockedOverride = false;

        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("CharInfoTooltip_Close", string.Empty);
    }

    /// <summary>
    /// Returns a localization key for Configure to look up; any class outside the six listed gives
    /// an empty key.
    /// </summary>
    string GetClassName(SimCharacterClassTypes type)
    {
        switch (type)
        {
            case SimCharacterClassTypes.Assassin:
                return "[STR_ASSASSIN]";
            case SimCharacterClassTypes.Fighter:
                return "[STR_FIGHTER]";
            case SimCharacterClassTypes.Gunner:
                return "[STR_GUNNER]";
            case SimCharacterClassTypes.Mage:
                return "[STR_MAGE]";
            case SimCharacterClassTypes.Special:
                return "[STR_SPECIAL]";
            case SimCharacterClassTypes.Tank:
                return "[STR_TANK]";
        }
        return string.Empty;
    }

    public static void HandleFriendAddSuccess()
    {
    }

}
