using System;
using System.Collections.Generic;
using Lornetro;
using TalviNia;

/// <summary>
/// Plays the dialog sequences of the current battle (the wave's battle of the quest) as battle dialog
/// cut scenes when the battle's playback or the tutorial triggers them. Each sequence plays once.
/// </summary>
public class BattleDialogManager : BaseDialogManager
{
    // The playback's trigger names and the trigger types of the dialog data they stand for. Any other
    // name (a tutorial's custom trigger) is looked up as a trigger type as it is.
    private static readonly Dictionary<string, string> triggerTypesByName = new Dictionary<string, string>
    {
        { "battleIntro", SimBattleDialogueSequenceTrigger.BattleStart },
        { "battleStart", SimBattleDialogueSequenceTrigger.Player1Turn },
        { "enemyHealthBrackets", SimBattleDialogueSequenceTrigger.BossHealth },
        { "friendlyHealthBrackets", SimBattleDialogueSequenceTrigger.EddieHealth },
        { "bossDefeated", SimBattleDialogueSequenceTrigger.BossDeath },
        { "bossBattleStopWin", SimBattleDialogueSequenceTrigger.BattleWin },
        { "bossBattleStopLose", SimBattleDialogueSequenceTrigger.BattleLost },
    };

    private BlackUnitySim unitySim;
    private AutoplayManager autoplayManager;
    private List<SimBattleDialogueSequenceDefinition> sequences = new List<SimBattleDialogueSequenceDefinition>();
    private HashSet<int> playedSequenceIds = new HashSet<int>();

    public string NextCustomDialogTrigger { get; set; }
    public string NextCustomDialogTriggerValue { get; set; }

    public BattleDialogManager(CutSceneManager cutSceneManager, BlackUnitySim unitySim, AutoplayManager autoplayManager)
        : base(cutSceneManager)
    {
        this.unitySim = unitySim;
        this.autoplayManager = autoplayManager;
    }

    /// <summary>
    /// Takes the dialog sequences of the battle of the current wave.
    /// </summary>
    public void SetDialogSequencesForBattle()
    {
        sequences.Clear();

        int battleId = GetCurrentBattleId();
        if (battleId < 0 || GameLoader.DataManager == null)
        {
            return;
        }

        var allSequences = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.BattleDialogueSequence);
        foreach (var entry in allSequences)
        {
            var sequence = entry.Value as SimBattleDialogueSequenceDefinition;
            if (sequence != null && sequence.battleId == battleId)
            {
                sequences.Add(sequence);
            }
        }
    }

    /// <summary>
    /// Whether the current battle has a dialog for the trigger.
    /// </summary>
    public bool IsDialog(string trigger)
    {
        string triggerType = GetTriggerType(trigger);
        for (int i = 0; i < sequences.Count; i++)
        {
            if (sequences[i].triggerType == triggerType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the first dialog of the current battle that the trigger (and its value, if any) calls for and
    /// that has not played yet. Returns whether one was started.
    /// </summary>
    public bool TriggerDialog(string trigger, string value = null)
    {
        if (csManager == null)
        {
            return false;
        }

        string triggerType = GetTriggerType(trigger);
        for (int i = 0; i < sequences.Count; i++)
        {
            var sequence = sequences[i];
            if (sequence.triggerType != triggerType || playedSequenceIds.Contains(sequence.id) || !IsValueMatching(triggerType, sequence.triggerValue, value))
            {
                continue;
            }

            List<Dialog> dialogs = BuildDialogs(sequence);
            if (dialogs.Count == 0)
            {
                continue;
            }

            playedSequenceIds.Add(sequence.id);
            bool isAutoplay = autoplayManager != null && autoplayManager.IsInAutoplay;
            CutScene cutScene = CutSceneFactory.BattleDialog(dialogs, csManager.transform, isAutoplay);
            csManager.EnqueueCutSceneElement(cutScene);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays the dialog that the tutorial asked for last, once.
    /// </summary>
    public bool TryTriggerCustomDialog()
    {
        if (string.IsNullOrEmpty(NextCustomDialogTrigger))
        {
            return false;
        }

        string trigger = NextCustomDialogTrigger;
        string value = NextCustomDialogTriggerValue;
        NextCustomDialogTrigger = null;
        NextCustomDialogTriggerValue = null;
        return TriggerDialog(trigger, value);
    }

    private static string GetTriggerType(string trigger)
    {
        string triggerType;
        return trigger != null && triggerTypesByName.TryGetValue(trigger, out triggerType) ? triggerType : trigger;
    }

    // Health triggers carry a health percent and play once it has fallen to the sequence's value; any
    // other trigger plays when the sequence has no value or the same one.
    private static bool IsValueMatching(string triggerType, string sequenceValue, string value)
    {
        if (string.IsNullOrEmpty(sequenceValue))
        {
            return true;
        }

        if (triggerType == SimBattleDialogueSequenceTrigger.BossHealth || triggerType == SimBattleDialogueSequenceTrigger.EddieHealth)
        {
            int threshold;
            int health;
            return int.TryParse(sequenceValue, out threshold) && int.TryParse(value, out health) && health <= threshold;
        }

        return string.Equals(sequenceValue, value, StringComparison.OrdinalIgnoreCase);
    }

    private int GetCurrentBattleId()
    {
        // A battle without a quest (PvP) has no dialog.
        if (unitySim == null || unitySim.SimManager == null || unitySim.SimManager.GetQuestId() < 0)
        {
            return -1;
        }

        var quest = GameLoader.DataManager != null
            ? GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, unitySim.SimManager.GetQuestId()) as SimQuestDefinition
            : null;
        if (quest == null)
        {
            return -1;
        }

        List<SimQuestBattleDefinition> questBattles = quest.QuestBattles;
        if (questBattles == null || questBattles.Count == 0)
        {
            return -1;
        }

        int wave = Math.Min(Math.Max(unitySim.SimManager.GetCurrentWave(), 0), questBattles.Count - 1);
        return questBattles[wave].battleId;
    }

    private static List<Dialog> BuildDialogs(SimBattleDialogueSequenceDefinition sequence)
    {
        var dialogs = new List<Dialog>();
        SimBattleDialogueDefinition[] lines = sequence.Dialogue;
        if (lines == null)
        {
            return dialogs;
        }

        for (int i = 0; i < lines.Length; i++)
        {
            SimBattleDialogueDefinition line = lines[i];
            if (line == null)
            {
                continue;
            }

            var dialog = new Dialog();
            dialog.text = LocManager.Instance.GetLocString(line.locText);
            dialog.characterModel = line.characterId != 0 ? new CharacterViewModel(line.characterId) : null;
            switch (line.dialogueType)
            {
                case SimBattleDialogueType.Enemy:
                    dialog.actorType = Dialog.ActorType.ENEMY;
                    break;
                case SimBattleDialogueType.Narrator:
                    dialog.actorType = Dialog.ActorType.NPC;
                    break;
                default:
                    dialog.actorType = Dialog.ActorType.PLAYER;
                    break;
            }
            dialog.position = line.windowPosition == SimBattleDialogueWindow.Right ? Dialog.DialogPosition.RIGHT : Dialog.DialogPosition.LEFT;
            dialogs.Add(dialog);
        }
        return dialogs;
    }
}
