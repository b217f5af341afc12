/*
 * Picks the dungeon, PvE or PvP slot group based on the current quest, indexes that group's
 * SlotDefinition children by id, and assigns agents and summons to those slots. Initialize must
 * run before any positioning; Start calls it if it has not already run. Each positioning call
 * works on a fresh free list copied from the map. Slots taken in one call carry over to the next
 * only through each agent's stored sim.slotId, which pins the agent to that slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lornetro
{
    public partial class SlotsContainer: MonoBehaviour
    {
        public GameObject pveSlots;
        public GameObject dungeonSlots;
        public GameObject pvpSlots;

        /// Map of search ids to slot definition objects
        private Dictionary<int, SlotDefinition> slotsMap;

        /// Maps a location index from the BCM into a slot ID
        const int TEAM2_SLOT_OFFSET = 10;

        // Have we already been initialized.
        private bool initialized;

        public void Initialize()
        {
            initialized = true;

            GameObject gameSlots = null;
            BlackUnitySim gameSim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
            int questId = gameSim.SimManager.GetQuestId();

            // A quest id above 0 selects dungeon or PvE slots; otherwise PvP is used. Only the
            // chosen group is left active.
            if (questId > 0)
            {
                if (gameSim.IsEventDungeon() || gameSim.IsRegularDungeon())   //  new dungeon
                {
                    dungeonSlots.SetActive(true);
                    pveSlots.SetActive(false);
                    pvpSlots.SetActive(false);
                    gameSlots = dungeonSlots;
                }
                else    // pve
                {
                    dungeonSlots.SetActive(false);
                    pveSlots.SetActive(true);
                    pvpSlots.SetActive(false);
                    gameSlots = pveSlots;
                }
            }
            else
            {
                dungeonSlots.SetActive(false);
                pveSlots.SetActive(false);
                pvpSlots.SetActive(true);
                gameSlots = pvpSlots;
            }

            // GetComponentsInChildren skips inactive objects by default, so the chosen group is
            // activated before the search.
            SlotDefinition[] slots = gameSlots.GetComponentsInChildren<SlotDefinition>();
            slotsMap = new Dictionary<int, SlotDefinition>();
            for( int i = 0; i < slots.Length; ++i )
            {
                SlotDefinition curSlot = slots[i];
                slotsMap[curSlot.id] = curSlot;
            }
        }
        public void Start( )
        {
            if ( ! initialized )
            {
                Initialize();
            }
        }

        public void PositionSummonCharacter(GameObject go, FactionType faction)
        {
            // Summon lookup never removes from the list, so repeated calls return the same first
            // matching slot.
            List<SlotDefinition> freeList = new List<SlotDefinition>(slotsMap.Values);
            SlotDefinition slot = FindSlotForSummonCharacter(freeList, faction);
            PlaceSummonCharacterAtSlot(go, slot);
        }

        public Vector3 GetPositionForSummonSlot(FactionType faction)
        {
            List<SlotDefinition> freeList = new List<SlotDefinition>(slotsMap.Values);
            SlotDefinition slot = FindSlotForSummonCharacter(freeList, faction);
            return slot.transform.position;
        }

        public void PositionAgents(List<VisualObject> agentList)
        {
            List<SlotDefinition> freeList = new List<SlotDefinition>(slotsMap.Values);
            // Remembers the first Ally slot per faction so that later Ally agents of that faction
            // share it.
            Dictionary<FactionType, SlotDefinition> playerAgentSlots = new Dictionary<FactionType, SlotDefinition>(2);
            playerAgentSlots[FactionType.Team1] = null;
            playerAgentSlots[FactionType.Team2] = null;

            foreach (VisualObject agent in agentList)
            {
                VisualPlayerAgent playerAgent = agent as VisualPlayerAgent;
                if( playerAgent == null)
                {
                    continue;
                }

                SimPlayerAgent sim = playerAgent.GetSimObject();
                if( !sim.isAlive)
                {
                    continue;
                }

                SlotDefinition slot = null;

                // An agent that already has a slot reuses it directly, bypassing the faction and
                // type checks and the free list.
                if( sim.slotId >= 0 )
                {
                    slot = slotsMap[sim.slotId];
                }
                else
                {
                    // Only player-controlled Team1 agents use Team1 slots; all others, including
                    // AI agents on Team1, use Team2 slots.
                    FactionType faction = sim.controlType == ControlType.Player && sim.faction == FactionType.Team1 ? FactionType.Team1 : FactionType.Team2;
                    SlotTypes agentType = GetAgentSlotType(sim.primaryCharacterDefinition.agentType);
                    if( agentType == SlotTypes.Ally )
                    {
                        // There can only be one active player faction agent.
                        // find the first one and mark the remaining player
                        // faction agents as inactive.

                        slot = playerAgentSlots[faction];
                        // Only the first Ally agent searches; later ones get the same slot, and
                        // the Remove below finds nothing to remove.
                        if( slot == null )
                        {
                            slot = FindSlotForAgent(sim, agentType, freeList, faction);
                            playerAgentSlots[faction] = slot;
                        }
                    }
                    else
                    {
                        slot = FindSlotForAgent(sim, agentType, freeList, faction);
                    }
                }

                if( slot != null)
                {
                    // Every agent with a slot is placed, but only visible ones are recorded as the
                    // slot's active agent.
                    if(playerAgent.isVisible)
                    {
                        slot.activeAgent = playerAgent;
                    }
                    PlaceAgentToSlot(playerAgent, slot);
                    // Storing the id makes the next call pin this agent to the same slot.
                    sim.slotId = slot.id;
                    freeList.Remove(slot);
                }
            }
        }

        /// <summary>
        /// Eddie and Boss agents map to Eddie slots; every other type maps to Ally.
        /// </summary>
        private SlotTypes GetAgentSlotType(SimAgentTypes agentType)
        {
            switch( agentType )
            {
            case SimAgentTypes.Eddie:
            case SimAgentTypes.Boss:
                return SlotTypes.Eddie;
            default:
                return SlotTypes.Ally;
            }
        }
         
        private SlotDefinition FindSlotForAgent(SimPlayerAgent agent, SlotTypes agentSlotType, List<SlotDefinition> freeList, FactionType faction)
        {
            // Non-player agents first try the slot at locatorPosition + 10 if it is still free,
            // ignoring the faction and type filters.
            if( ! agent.IsAnyPlayerControl() )
            {
                SlotDefinition slot = null;
                // Check if this faction is a pvp faction which might be AI controlled 
                // Because in some cases (Quest 53) there can be AI controlled agents on both side of the stands.
                // We check if an agent is already in the first slot and in that case replace it as the more 
                // Important player character. Since they are not supposed to overlap on the same spot.
                if (slotsMap.TryGetValue(agent.locatorPosition + TEAM2_SLOT_OFFSET, out slot))
                {
                    if (freeList.Contains(slot))
                    {
                        freeList.Remove(slot);
                        return slot;
                    }
                }
            }
            // Falls back to the first free slot, in map order, that matches the faction and
            // accepts Any or the exact slot type.
            for ( int i = 0; i < freeList.Count; ++i )
            {
                if (freeList[i].factionType == faction && (freeList[i].slotType == SlotTypes.Any || freeList[i].slotType == agentSlotType) )
                {
                    SlotDefinition candidate = freeList[i];
                    freeList.RemoveAt(i);
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike FindSlotForAgent, this method leaves the free list unchanged.
        /// </summary>
        public SlotDefinition FindSlotForSummonCharacter(List<SlotDefinition> freeList, FactionType faction)
        {
            for ( int i = 0; i < freeList.Count; ++i )
            {
                if (freeList[i].factionType==faction && freeList[i].slotType == SlotTypes.Summon)
                {
                    SlotDefinition candidate = freeList[i];

                    return candidate;
                }
            }
            return null;
        }

        private void PlaceSummonCharacterAtSlot(GameObject go, SlotDefinition slot)
        {
            go.transform.position = slot.transform.position;
            go.transform.rotation = slot.transform.rotation;
        }

        private void PlaceAgentToSlot(VisualPlayerAgent agent, SlotDefinition slot)
        {
            agent.slotId = slot.id;
            agent.transform.position = slot.transform.position;
            agent.transform.rotation = slot.transform.rotation;
            agent.slotTransform = slot.transform;
            // Called after the transform is set, so the stored default is the slot's pose.
            agent.StoreDefaultPosition();
        }

        public SlotDefinition GetSlotDefinitionFromID(int id)
        {
            // Scans all slots for a matching id and returns null when none is found.
            List<SlotDefinition> defs = new List<SlotDefinition>(slotsMap.Values);

            for(int i =0 ; i < defs.Count; ++i)
            {
                if(defs[i].id == id)
                {
                    return defs[i];
                }
            }

            return null;
        }

    }
}
