using System.Collections.Generic;
using Lornetro;
using UnityEngine;

/// <summary>
/// Puts the battle arena of the current quest battle (wave) in the scene, with its cameras and slots.
/// </summary>
public class ScenarioManager : MonoBehaviour
{
    public GameObject camerasPrefab;
    public GameObject slotsPrefab;

    private string currentArenaName;

    public BattleArena CurrentBattleArena { get; private set; }

    public BlackShaderManager GetActiveShaderManager()
    {
        return CurrentBattleArena != null ? CurrentBattleArena.activeShaderManager : null;
    }

    // The arena named by the quest battle of this wave; a wave without its own arena keeps the current one.
    public void UpdateBattleArena(BlackUnitySim unitySim, int wave)
    {
        string arenaName = GetArenaName(unitySim, wave);
        if (string.IsNullOrEmpty(arenaName) || arenaName == currentArenaName)
        {
            return;
        }

        GameObject arenaPrefab = Resources.Load<GameObject>(arenaName);
        if (arenaPrefab == null)
        {
            return;
        }

        if (CurrentBattleArena != null)
        {
            CurrentBattleArena.DestroyPrefabInstances();
            Destroy(CurrentBattleArena.gameObject);
        }

        GameObject arenaObject = Instantiate(arenaPrefab);
        BattleArena arena = arenaObject != null ? arenaObject.GetComponent<BattleArena>() : null;
        if (arena == null)
        {
            return;
        }
        currentArenaName = arenaName;
        CurrentBattleArena = arena;
        StartCoroutine(arena.Initialize());
        arena.Activated(camerasPrefab, slotsPrefab);
        // The agents stand on the arena's slots.
        GameplayServiceLocatorHelper.Get<VisualManager>().slotsContainer = arena.iSlotsPrefab != null ? arena.iSlotsPrefab.GetComponentInChildren<SlotsContainer>() : null;
    }

    private static string GetArenaName(BlackUnitySim unitySim, int wave)
    {
        int questId = unitySim.SimManager.GetQuestId();
        if (questId <= 0)
        {
            // A PvP battle (async or real-time) has no quest: it plays in the arena the PvP data names.
            return APVPVars.battleArena;
        }
        if (GameLoader.DataManager == null)
        {
            return null;
        }
        SimQuestDefinition quest = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
        if (quest == null)
        {
            return null;
        }
        List<SimQuestBattleDefinition> questBattles = quest.QuestBattles;
        if (questBattles == null || questBattles.Count == 0)
        {
            return null;
        }
        return questBattles[Mathf.Clamp(wave, 0, questBattles.Count - 1)].battleArena;
    }
}
