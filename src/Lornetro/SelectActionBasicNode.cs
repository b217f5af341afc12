/*
 * Picks and assigns one basic-type action for the agent. Basic action ids are resolved through the
 * agent's abilityCache. An action is kept when it matches eventAiType, exactly or loosely per
 * exactMatch, and does not match excludeAiType. One survivor is then assigned after a random
 * shuffle. With useBB the type to match comes from the blackboard before filtering. Affordability
 * is not checked at any step.
 */
using SimUtil;
using System.Collections.Generic;

namespace Lornetro
{
    public class SelectActionBasicNode : SimAgentNode
    {
        [StringDropDown(typeof(SimEventAIType))]
        public string eventAiType;
        [StringDropDown(typeof(SimEventAIType))]
        public string excludeAiType;
        public bool exactMatch;
        public bool useBB;
        public BTree.BlackboardKey bbActionId = new BTree.BlackboardKey("$ActionId");
        public BTree.BlackboardKey bbEventAiType = new BTree.BlackboardKey("$EventAiType");
        public SelectActionBasicNode() {}

        public SelectActionBasicNode(SelectActionBasicNode node) : base(node)
        {
            this.bbActionId = new BTree.BlackboardKey("$ActionId");
            this.bbEventAiType = new BTree.BlackboardKey("$EventAiType");
            this.bbActionId = node.bbActionId.Clone();
            this.eventAiType = node.eventAiType;
            this.excludeAiType = node.excludeAiType;
            this.exactMatch = node.exactMatch;
            this.useBB = node.useBB;
            this.bbEventAiType = node.bbEventAiType.Clone();
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            List<int> possibleActions = simAgent.GetPossibleActionIds(SimActionType.Basic);
            // An agent with no basic actions fails before any blackboard read or Rng use.
            if (possibleActions.Count == 0)
                return STATUS.STATE_FAILED;

            List<SimActionBehaviour> filteredPossibleActions = new List<SimActionBehaviour>();
            if (useBB)
            {
                // This overwrites the eventAiType field itself, so the blackboard value stays on
                // the node after the tick.
                eventAiType = behaviourTree.GetBlackboardValue<string>(bbEventAiType);
            }
            BlackSimManager simManager = GetSimManager(behaviourTree);
            for (int i = 0; i < possibleActions.Count; i++)
            {
                SimActionBehaviour action;
                // Ids missing from abilityCache leave action null and are skipped.
                simAgent.abilityCache.TryGetValue(possibleActions[i], out action);
                if (action != null && action.IsEventAiType(eventAiType, this.exactMatch))
                {
                    // The exclusion test is always a non-exact match, whatever exactMatch says; an
                    // empty excludeAiType skips it.
                    if (excludeAiType == "" || !action.IsEventAiType(excludeAiType, false))
                    {
                        filteredPossibleActions.Add(action);
                    }
                }
            }
            if (filteredPossibleActions.Count == 0)
                return STATUS.STATE_FAILED;
            // The shuffle runs only for two or more candidates, so a single candidate is assigned
            // without touching the Rng; after shuffling, index 0 is the random pick.
            if (filteredPossibleActions.Count > 1)
            {
                // sys_rng_call: COMMON__SelectActionBasicNode - random select basic ability to use if multiple in list
                SimUtils.ShuffleList<SimActionBehaviour>(simManager.Rng, filteredPossibleActions);
            }
            simAgent.AssignAction(simManager, filteredPossibleActions[0]);
            return STATUS.STATE_COMPLETE;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectActionBasicNode(this);
        }
    }
}
