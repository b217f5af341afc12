/*
 * Assigns the agent's present-period Special1 action, but only when the challenger for the agent's
 * faction reports its special as full. The steps are: find the challenger, check IsSpecialFull,
 * get the Special1 id, resolve it through abilityCache, then check affordability. Any failed step
 * ends in STATE_FAILED with no action assigned.
 */
namespace Lornetro
{
    public class SelectActionSpecialNode : SimAgentNode
    {
        public SelectActionSpecialNode() { }

        public SelectActionSpecialNode(SelectActionSpecialNode node) : base(node)
        {
            // Do nothing
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            BlackSimManager simManager = GetSimManager(behaviourTree);
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            SimPlayerChallenger challenger = simManager.GetPlayerChallengerByFaction(simAgent.faction);
            if(challenger.IsSpecialFull())
            {
                int actionId = simAgent.GetActionId(SimActionType.Special1, SimTimePeriods.Present);
                // Ids of zero or below count as absent and skip the cache lookup.
                if(actionId > 0)
                {
                    SimActionBehaviour action;
                    simAgent.abilityCache.TryGetValue(actionId, out action);
                    if (action != null && simAgent.CanAffordAction(simManager, action))
                    {
                        simAgent.AssignAction(simManager, action);
                        return STATUS.STATE_COMPLETE;
                    }
                }
            }
            return STATUS.STATE_FAILED;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectActionSpecialNode(this);
        }
    }
}
