/*
 * Picks and assigns an energy-type action, preferring the highest or the lowest energy cost. The
 * agent's energy action ids, minus the one FindSealedEnergyAbility returns, are resolved through
 * abilityCache. They are filtered by eventAiType and excludeAiType, and the survivors are sorted
 * by energyCost. The first survivor the agent can afford is assigned. No Rng draw is made at any
 * step.
 */
using SimUtil;
using System.Collections.Generic;

namespace Lornetro
{
    public class SelectActionEnergyNode : SimAgentNode
    {
        [StringDropDown(typeof(SimEventAIType))]
        public string eventAiType;
        [StringDropDown(typeof(SimEventAIType))]
        public string excludeAiType;
        public bool exactMatch;
        public bool highestValue;
        public bool useBB;

        public BTree.BlackboardKey bbActionId = new BTree.BlackboardKey("$ActionId");
        public BTree.BlackboardKey bbEventAiType = new BTree.BlackboardKey("$EventAiType");

        public SelectActionEnergyNode() { }

        public SelectActionEnergyNode(SelectActionEnergyNode node) : base(node)
        {
            bbActionId = new BTree.BlackboardKey("$ActionId");
            bbEventAiType = new BTree.BlackboardKey("$EventAiType");
            bbActionId = node.bbActionId.Clone();
            eventAiType = node.eventAiType;
            excludeAiType = node.excludeAiType;
            exactMatch = node.exactMatch;
            highestValue = node.highestValue;
            useBB = node.useBB;
            bbEventAiType = node.bbEventAiType.Clone();
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            BlackSimManager simManager = GetSimManager(behaviourTree);
            List<int> possibleActions = simAgent.GetPossibleActionIds(SimActionType.Energy);
            // List.Remove drops only the first occurrence and leaves the list unchanged when the
            // id is absent; it runs before the empty check, so an agent whose only energy action
            // is the sealed one fails right away.
            possibleActions.Remove(simAgent.FindSealedEnergyAbility());

            if (possibleActions.Count == 0)
                return STATUS.STATE_FAILED;

            List<SimActionBehaviour> filteredPossibleActions = new List<SimActionBehaviour>();
            
            if (useBB)
            {
                // Overwrites the eventAiType field, so the blackboard value persists on the node
                // after the tick.
                eventAiType = behaviourTree.GetBlackboardValue<string>(bbEventAiType);
            }

            for (int i = 0; i < possibleActions.Count; i++)
            {
                SimActionBehaviour action;
                simAgent.abilityCache.TryGetValue(possibleActions[i], out action);
                if(action != null && action.IsEventAiType(eventAiType, exactMatch))
                {
                    // Exclusion always uses a non-exact match; an empty excludeAiType disables it.
                    if (excludeAiType == "" || !action.IsEventAiType(excludeAiType, false))
                    {
                        filteredPossibleActions.Add(action);
                    }
                }
            }

            // For costs 3, 5 and 2, highestValue gives the order 5, 3, 2 and otherwise 2, 3, 5;
            // List.Sort is not stable, so actions of equal cost may come out in either order.
            if(highestValue)
            {
                filteredPossibleActions.Sort((SimActionBehaviour a, SimActionBehaviour b) => { return b.energyCost.CompareTo(a.energyCost); });
            }
            else
            {
                filteredPossibleActions.Sort((SimActionBehaviour a, SimActionBehaviour b) => { return a.energyCost.CompareTo(b.energyCost); });
            }

            // Walking the sorted list makes the costliest, or cheapest, affordable action win; if
            // none is affordable, which includes an empty filtered list, the node fails.
            for (int i = 0; i < filteredPossibleActions.Count; i++)
            {
                if (simAgent.CanAffordAction(simManager, filteredPossibleActions[i]))
                {
                    simAgent.AssignAction(simManager, filteredPossibleActions[i]);
                    return STATUS.STATE_COMPLETE;
                }
            }
            return STATUS.STATE_FAILED;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectActionEnergyNode(this);
        }
    }
}
