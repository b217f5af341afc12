/*
 * Selects and assigns an action of the configured SimActionType in one of two modes. With
 * useTimePeriod it asks the agent for the single action id tied to actionType and actionTimePeriod
 * and assigns it if affordable. Otherwise it gathers every cached, affordable action of that type
 * and, if prioritizeAITypeAction is set, narrows them with _GetPriorityActionsOnly. It then
 * assigns a random one. The shared Rng is used only when more than one candidate remains.
 */
using SimUtil;
using System.Collections.Generic;

namespace Lornetro
{
    public class SelectActionNode : SimAgentNode
    {
        public bool prioritizeAITypeAction;
        public bool useTimePeriod;
        public SimActionType actionType;
        public SimTimePeriods actionTimePeriod;

        public BTree.BlackboardKey bbEventAiType;

        public SelectActionNode()
        {
            this.actionTimePeriod = SimTimePeriods.Present;
            this.bbEventAiType = new BTree.BlackboardKey("$EventAiType");
        }

        public SelectActionNode(SelectActionNode node) : base(node)
        {
            this.actionTimePeriod = SimTimePeriods.Present;
            this.bbEventAiType = new BTree.BlackboardKey("$EventAiType");
            this.actionType = node.actionType;
            this.prioritizeAITypeAction = node.prioritizeAITypeAction;
            this.bbEventAiType = node.bbEventAiType.Clone();
            this.useTimePeriod = node.useTimePeriod;
            this.actionTimePeriod = node.actionTimePeriod;
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            BlackSimManager simManager = GetSimManager(behaviourTree);
            if (this.useTimePeriod)
            {
                // This mode bypasses the possible-action list, so no event-AI-type priority or
                // shuffle applies.
                int actionId = simAgent.GetActionId(this.actionType, this.actionTimePeriod);
                SimActionBehaviour action;
                simAgent.abilityCache.TryGetValue(actionId, out action);
                // Short-circuiting means CanAffordAction is called only for a positive id; zero or
                // a negative id fails at once, and AssignAction is given the id rather than the
                // cached object.
                if (actionId > 0 && simAgent.CanAffordAction(simManager, action))
                {
                    simAgent.AssignAction(simManager, actionId);
                    return STATUS.STATE_COMPLETE;
                }
                return STATUS.STATE_FAILED;
            }
            List<int> possibleActions = simAgent.GetPossibleActionIds(this.actionType);
            if (possibleActions.Count == 0)
                return STATUS.STATE_FAILED;
            List<SimActionBehaviour> actions = new List<SimActionBehaviour>();
            for (int i = 0; i < possibleActions.Count; i++)
            {
                SimActionBehaviour action;
                simAgent.abilityCache.TryGetValue(possibleActions[i], out action);
                // Uncached and unaffordable ids are dropped before prioritising, so the priority
                // filter only ever picks among affordable actions.
                if (action != null && simAgent.CanAffordAction(simManager, action))
                {
                    actions.Add(action);
                }
            }
            if (actions.Count == 0)
                return STATUS.STATE_FAILED;
            if (this.prioritizeAITypeAction)
            {
                // The event AI type is read from the blackboard only in this case; the node has no
                // field of its own for it.
                string eventAiType = behaviourTree.GetBlackboardValue<string>(this.bbEventAiType);
                actions = this._GetPriorityActionsOnly(simManager, actions, eventAiType);
            }
            // A single remaining action is assigned without drawing from the Rng.
            if (actions.Count > 1)
            {
                // sys_rng_call: COMMON__SelectActionNode - random select aggressive action to use if multiple in list
                SimUtils.ShuffleList<SimActionBehaviour>(simManager.Rng, actions);
            }
            simAgent.AssignAction(simManager, actions[0]);
            return STATUS.STATE_COMPLETE;
        }

        /// <summary>
        /// Returns the actions that match priorityAIType with a non-exact test, or the input list
        /// itself when none match, so prioritising can narrow the choice but never empties it.
        /// Example: for heal, attack, attack with priority attack, the two attacks come back; with
        /// a type none of them carry, all three come back. The result may be the very list passed
        /// in, which the caller then shuffles.
        /// </summary>
        private List<SimActionBehaviour> _GetPriorityActionsOnly(BlackSimManager simManager, List<SimActionBehaviour> actions, string priorityAIType)
        {
            List<SimActionBehaviour> priorityActions = null;
            for (int i = 0; i < actions.Count; i++)
            {
                SimActionBehaviour action = actions[i];
                if (action.IsEventAiType(priorityAIType, false))
                {
                    if (priorityActions == null)
                    {
                        priorityActions = new List<SimActionBehaviour>();
                    }
                    priorityActions.Add(action);
                }
            }
            List<SimActionBehaviour> finalActions = null;
            if (priorityActions != null)
            {
                finalActions = priorityActions;
            }
            else
            {
                finalActions = actions;
            }
            return finalActions;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectActionNode(this);
        }
    }
}
