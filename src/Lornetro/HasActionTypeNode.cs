/*
 * Behaviour-tree condition that completes when at least one of the agent's possible actions
 * carries a given event AI type, and fails otherwise. Each possible action id is looked up in the
 * sim manager's tunable action data, and the first match ends the scan. No action is assigned and
 * no target is chosen.
 */
using System.Collections.Generic;

namespace Lornetro
{
    public class HasActionTypeNode : SimAgentNode
    {
        [StringDropDown(typeof(SimEventAIType))]
        public string eventAiType;
        public bool exactMatch;

        public HasActionTypeNode() { }

        /// <summary>
        /// Clone uses this copy constructor; the base copy runs first, then both match settings are
        /// copied.
        /// </summary>
        public HasActionTypeNode(HasActionTypeNode node) : base(node)
        {
            eventAiType = node.eventAiType;
            exactMatch = node.exactMatch;
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            BlackSimManager simManager = GetSimManager(behaviourTree);
            List<int> possibleActionIds = simAgent.GetPossibleActionIds();
            for (int i = 0; i < possibleActionIds.Count; i++)
            {
                // A null lookup result, or an object that is not a SimActionBehaviour, leaves
                // actionBehaviour null, and that id is skipped rather than failing the node.
                SimActionBehaviour actionBehaviour = simManager.dataManager.GetTunableObjectOfType(SimDataTypes.Actions, possibleActionIds[i]) as SimActionBehaviour;
                if (actionBehaviour != null && actionBehaviour.IsEventAiType(eventAiType, exactMatch))
                {
                    return STATUS.STATE_COMPLETE;
                }
            }
            // Reached when the list is empty or no entry matches.
            return STATUS.STATE_FAILED;
        }

        public override BehaviourTreeNode Clone()
        {
            return new HasActionTypeNode(this);
        }
    }
}
