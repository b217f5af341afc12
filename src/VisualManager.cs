/*
 * Each visual agent is stored twice: in visualObjectList, which keeps insertion order for
 * positioning and the bulk passes, and in visualObjectsById, which maps a sim object id to its
 * agent. AddAgent adds to both and CleanUpAgents removes from both. The static instance is set in
 * Awake and cleared on destroy or reset, and IsReady reads it. The visibility methods walk the
 * list and work out each agent's shown state from its sim object's flags. Summoned characters are
 * registered by name while inactive, and are activated and positioned when their behaviour summons
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using UnityEngine;

/// <summary>
/// Keeps the battle's visual agents: makes one for each sim agent that the sim creates, finds
/// them by sim id, places them on the arena's slots, and revives, hides and shows them for the playback.
/// </summary>
public class VisualManager : MonoBehaviour
{
    public enum SLOT
    {
        LEFT = 0,
        CENTER = 1,
        RIGHT = 2,
        CHEST = 3,
    }

    public enum TargetingType
    {
        Front = 0,
        Back = 1,
        FrontAndBack = 2,
    }

    public enum LootCategory
    {
        NotSet,
        SoftCurrency,
        HardCurrency,
        Stamina,
    }

    /// <summary>
    /// This points to the manager that woke most recently.
    /// </summary>
    private static VisualManager instance;

    /// <summary>
    /// Entries may be VisualObjects other than VisualPlayerAgent, so the loops below cast each one
    /// and skip any that fail.
    /// </summary>
    public List<VisualObject> visualObjectList = new List<VisualObject>();
    public Dictionary<string, GameObject> summonCharacterByName = new Dictionary<string, GameObject>();
    public List<LootDropItem> activeLootDropItems = new List<LootDropItem>();
    public SlotsContainer slotsContainer;

    public bool introIsProcessing;
    public bool collectingAllLoot;
    public bool infoBarsEnabled = true;

    /// <summary>
    /// The key is the sim object id; AddAgent and CleanUpAgents keep this dictionary in step with
    /// visualObjectList.
    /// </summary>
    private readonly Dictionary<int, VisualObject> visualObjectsById = new Dictionary<int, VisualObject>();

    public static void ResetStaticVariables()
    {
        // IsReady then reports false until another manager wakes.
        instance = null;
    }

    // Ready once a visual manager is in the scene and none of its agents is still being set up.
    public static bool IsReady()
    {
        return instance != null && !instance.introIsProcessing;
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        // This check stops an old manager being destroyed from clearing a newer one that has
        // already registered.
        if (instance == this)
        {
            instance = null;
        }
    }

    public VisualObject GetVisualObject(int objectId)
    {
        VisualObject visualObject;
        // When the id is unknown, TryGetValue leaves the out value null, so the method returns
        // null.
        visualObjectsById.TryGetValue(objectId, out visualObject);
        return visualObject;
    }

    public VisualPlayerAgent AddAgent(SimPlayerAgent simAgent)
    {
        if (simAgent == null)
        {
            return null;
        }
        // Adding is idempotent per sim object id: a second call returns the agent made by the
        // first.
        VisualPlayerAgent existing = GetVisualObject(simAgent.GetObjectId()) as VisualPlayerAgent;
        if (existing != null)
        {
            return existing;
        }

        GameObject model = null;
        CharacterScriptableObject characterObject = null;
        if (simAgent.primaryCharacterDefinition != null && ScriptableObjectDatabase.Instance != null)
        {
            characterObject = ScriptableObjectDatabase.Instance.GetScriptableObjectByName(simAgent.primaryCharacterDefinition.characterScriptableObject) as CharacterScriptableObject;
        }
        if (characterObject != null && characterObject.modelPrefab != null)
        {
            model = Instantiate(characterObject.modelPrefab);
        }
        // With no database entry or no model prefab, an empty object stands in for the model. It
        // is named after the character definition, or, for example, "Agent7" for id 7 when there
        // is no definition.
        if (model == null)
        {
            model = new GameObject(simAgent.primaryCharacterDefinition != null ? simAgent.primaryCharacterDefinition.name : "Agent" + simAgent.GetObjectId());
        }
        // Passing false keeps the model's local transform, so the prefab's own offsets apply under
        // this manager.
        model.transform.SetParent(transform, false);

        VisualPlayerAgent visualAgent = model.GetComponent<VisualPlayerAgent>();
        if (visualAgent == null)
        {
            visualAgent = model.AddComponent<VisualPlayerAgent>();
        }
        if (model.GetComponent<AnimBoneCache>() == null)
        {
            model.AddComponent<AnimBoneCache>();
        }
        visualAgent.characterScriptableObject = characterObject;
        visualAgent.slotId = simAgent.slotId;
        visualAgent.SetSimObject(simAgent);
        visualAgent.ShowVisuals(simAgent.isVisible);

        visualObjectList.Add(visualAgent);
        visualObjectsById[simAgent.GetObjectId()] = visualAgent;
        // The agent is registered and returned before its Initialize coroutine finishes, and the
        // coroutine runs on this manager.
        StartCoroutine(visualAgent.Initialize());
        return visualAgent;
    }

    public void AddSummonCharacter(string characterName, GameObject model)
    {
        if (model == null)
        {
            return;
        }
        model.SetActive(false);
        model.transform.SetParent(transform, false);
        // A second model under the same name replaces the first in the dictionary, but the first
        // stays parented here and inactive.
        summonCharacterByName[characterName] = model;
    }

    // Shows the summoned character of the behaviour beside its summoner.
    public GameObject SummonCharacter(GARLETOR.SimObject summoner, int behaviourId)
    {
        // The behaviour is looked up first among Actions and then among Effects. Without a
        // DataManager, both lookups give null.
        SimEventBehaviour behaviour = GameLoader.DataManager != null ? GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Actions, behaviourId) as SimEventBehaviour : null;
        if (behaviour == null)
        {
            behaviour = GameLoader.DataManager != null ? GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Effects, behaviourId) as SimEventBehaviour : null;
        }
        GameObject model;
        // The method returns null when there is no such behaviour, when the behaviour names no
        // summon character, or when that name was never registered.
        if (behaviour == null || string.IsNullOrEmpty(behaviour.summonCharacter) || !summonCharacterByName.TryGetValue(behaviour.summonCharacter, out model))
        {
            return null;
        }
        model.SetActive(true);
        // Without a slots container or a summoner, the model is activated wherever it already
        // stands.
        if (slotsContainer != null && summoner != null)
        {
            slotsContainer.PositionSummonCharacter(model, summoner.faction);
        }
        return model;
    }

    public void PositionAgents()
    {
        if (slotsContainer != null)
        {
            slotsContainer.PositionAgents(visualObjectList);
        }
    }

    // Removes the visual agents whose sim agents are gone (a cleared wave).
    public void CleanUpAgents()
    {
        BlackUnitySim unitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
        // The loop walks backwards so that RemoveAt does not skip the entry after each one
        // removed.
        for (int i = visualObjectList.Count - 1; i >= 0; i--)
        {
            VisualPlayerAgent visualAgent = visualObjectList[i] as VisualPlayerAgent;
            if (visualAgent == null)
            {
                continue;
            }
            SimPlayerAgent simAgent = unitySim != null ? unitySim.GetSimAgent(visualAgent.ObjectId) : null;
            // When no BlackUnitySim is registered, every agent counts as gone and is destroyed.
            if (simAgent == null)
            {
                visualObjectsById.Remove(visualAgent.ObjectId);
                visualObjectList.RemoveAt(i);
                Destroy(visualAgent.gameObject);
            }
        }
    }

    // Shows (or hides) the info bar of every visible agent that has one.
    public void ToggleAllInfoBars(bool enable)
    {
        // The flag is stored before the loop, so later code can read the chosen setting.
        infoBarsEnabled = enable;
        GameplayScreen gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
        for (int i = 0; i < visualObjectList.Count; i++)
        {
            VisualPlayerAgent visualAgent = visualObjectList[i] as VisualPlayerAgent;
            if (visualAgent == null || !gameplayScreen.InfoPanelController.HasAgentInfoPanel(visualAgent))
            {
                continue;
            }
            // Enabling shows a bar only for agents that are visible and not dead; every other
            // agent with a panel is hidden.
            if (enable && visualAgent.simObject.isVisible && !visualAgent.simObject.isDead)
            {
                gameplayScreen.ShowInfoBar(visualAgent);
            }
            else
            {
                gameplayScreen.HideInfoBar(visualAgent);
            }
        }
    }

    // Brings every visual agent's visibility in line with its sim agent.
    public void ForceAdjustPanels()
    {
        for (int i = 0; i < visualObjectList.Count; i++)
        {
            VisualPlayerAgent visualAgent = visualObjectList[i] as VisualPlayerAgent;
            if (visualAgent != null && visualAgent.simObject != null)
            {
                visualAgent.isVisible = visualAgent.simObject.isVisible;
                // isVisible follows the sim, but the visuals also need the agent to be alive. A
                // dead, visible agent therefore has isVisible true while its model is hidden.
                visualAgent.ShowVisuals(visualAgent.simObject.isVisible && visualAgent.simObject.isAlive);
            }
        }
    }

    public void ShowOnlyTheseAgents(ShowVisualAgent show, VisualPlayerAgent caster, VisualPlayerAgent target, bool hideOthers)
    {
        for (int i = 0; i < visualObjectList.Count; i++)
        {
            VisualPlayerAgent visualAgent = visualObjectList[i] as VisualPlayerAgent;
            if (visualAgent == null || visualAgent.simObject == null)
            {
                continue;
            }
            bool shown = visualAgent.simObject.isVisible;
            // Without hideOthers, each agent just follows its sim visibility. With hideOthers and
            // show set to Caster, a visible target is hidden. A show value outside the three cases
            // leaves sim visibility as it is.
            if (hideOthers)
            {
                bool isCaster = visualAgent == caster;
                bool isTarget = visualAgent == target;
                switch (show)
                {
                    case ShowVisualAgent.Caster:
                        shown = shown && isCaster;
                        break;
                    case ShowVisualAgent.Target:
                        shown = shown && isTarget;
                        break;
                    case ShowVisualAgent.CasterAndTarget:
                        shown = shown && (isCaster || isTarget);
                        break;
                }
            }
            visualAgent.ShowVisuals(shown);
        }
    }

    public bool IsAnybodyInVisualState(VisualObject.VisualState state)
    {
        for (int i = 0; i < visualObjectList.Count; i++)
        {
            // The method returns true at the first match and skips null entries.
            if (visualObjectList[i] != null && visualObjectList[i].CurrentVisualState == state)
            {
                return true;
            }
        }
        return false;
    }

    public IEnumerator WaitForAnimatingAgents(Action onComplete)
    {
        // The list is polled once a frame until no agent is animating. If none is animating at the
        // start, onComplete runs without waiting a frame.
        while (true)
        {
            bool animating = false;
            for (int i = 0; i < visualObjectList.Count; i++)
            {
                VisualPlayerAgent visualAgent = visualObjectList[i] as VisualPlayerAgent;
                if (visualAgent != null && visualAgent.IsAnimating())
                {
                    animating = true;
                    break;
                }
            }
            if (!animating)
            {
                break;
            }
            yield return null;
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public bool HasAgentWithXLCamera()
    {
        for (int i = 0; i < visualObjectList.Count; i++)
        {
            VisualPlayerAgent visualAgent = visualObjectList[i] as VisualPlayerAgent;
            // Only living agents count, so a dead agent that needs the XL camera does not make
            // this true.
            if (visualAgent != null && visualAgent.simObject != null && visualAgent.simObject.isAlive && visualAgent.RequiresXLAnimCamera)
            {
                return true;
            }
        }
        return false;
    }

    // Brings a revived agent back on screen; a revive that moves agents (front and back) places them again.
    public void ReviveAgent(SimPlayerAgent caster, SimPlayerAgent revived, bool repositionAll, bool isSpared, bool toBack)
    {
        VisualPlayerAgent visualAgent = GetVisualObject(revived.GetObjectId()) as VisualPlayerAgent;
        // A revived agent that has no visual agent yet is created through AddAgent, which also
        // registers it.
        if (visualAgent == null)
        {
            visualAgent = AddAgent(revived);
        }
        visualAgent.isVisible = revived.isVisible;
        visualAgent.Revive();
        // All agents are repositioned when repositionAll or toBack is set; otherwise the revived
        // agent keeps its slot.
        if (repositionAll || toBack)
        {
            PositionAgents();
        }
    }

    public void ReviveAgentWithCurrency(SimPlayerAgent caster, SimPlayerAgent revived, bool paidWithCurrency)
    {
        // Passing false for every flag means a currency revive never repositions agents.
        ReviveAgent(caster, revived, false, false, false);
    }

    public void TriggerCollectAllLootDrops()
    {
        collectingAllLoot = true;
        // The loop works on a copy, so changes to activeLootDropItems during the loop don't change
        // which items are collected. collectingAllLoot is true only while the loop runs.
        List<LootDropItem> items = new List<LootDropItem>(activeLootDropItems);
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != null)
            {
                items[i].EnableCollectState();
            }
        }
        activeLootDropItems.Clear();
        collectingAllLoot = false;
    }
}
