/*
 * Assigns a random affordable action from all of the agent's possible actions. The id list is
 * shuffled in place with the sim manager's Rng and scanned in that order. The first action whose
 * cached entry the agent can afford is assigned; if none can be afforded the node fails.
 */
using SimUtil;
using System.Collections.Generic;

namespace Lornetro
{
    public class SelectActionRandomNode : SimAgentNode
    {
        public SelectActionRandomNode() { }

        public SelectActionRandomNode(SelectActionRandomNode node) : base(node)
        {
            // Do nothing
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            BlackSimManager simManager = GetSimManager(behaviourTree);

            // No event-AI-type or action-type filter applies; an empty list still goes through the
            // shuffle and then fails at the end.
            List<int> possibleActions = simAgent.GetPossibleActionIds();
            // sys_rng_call: COMMON__SelectActionRandomNode - random select action to use from possible actions
            SimUtils.ShuffleList<int>(simManager.Rng, possibleActions);


            for (int i = 0; i < possibleActions.Count; i++)
            {
                SimActionBehaviour action;
                simAgent.abilityCache.TryGetValue(possibleActions[i], out action);
                if (simAgent.CanAffordAction(simManager, action))
                {
                    simAgent.AssignAction(simManager, action);
                    return STATUS.STATE_COMPLETE;
                }
            }
            return STATUS.STATE_FAILED;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectActionRandomNode(this);
        }
    }
}
