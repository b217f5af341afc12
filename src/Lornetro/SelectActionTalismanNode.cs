/*
 * Assigns the agent's present-period Extra1 action when a present-period talisman ability exists,
 * is affordable and is not sealed. Affordability is judged on the Effect of the first
 * present-period talisman ability. The seal check and the assignment both use the Extra1 action
 * id.
 */
namespace Lornetro
{
    public class SelectActionTalismanNode : SimAgentNode
    {
        public SelectActionTalismanNode() { }

        public SelectActionTalismanNode(SelectActionTalismanNode node) : base(node)
        {
            // Do nothing
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            BlackSimManager simManager = GetSimManager(behaviourTree);
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            int actionId = simAgent.GetActionId(SimActionType.Extra1, SimTimePeriods.Present);
            // Only -1 is treated as absent here; any other id, zero included, goes on to the
            // talisman checks.
            if(actionId != -1)
            {
                SimTimePeriods timePeriod = SimTimePeriods.Present;
                if (simAgent.talismanAbilitiesByTime[timePeriod].Count <= 0)
                    return STATUS.STATE_FAILED;
                // The cast below is direct, so an Effect that is not a SimActionBehaviour throws
                // instead of counting as unaffordable.
                SimTunableObject action = simAgent.talismanAbilitiesByTime[timePeriod][0].Effect;
                bool affordable = simAgent.CanAffordAction(simManager, (SimActionBehaviour)action);
                bool hasDisablingEffect = HasDisablingEffects(simAgent, actionId);
                if(affordable && !hasDisablingEffect)
                {
                    simAgent.AssignAction(simManager, actionId);
                    return STATUS.STATE_COMPLETE;
                }
            }
            return STATUS.STATE_FAILED;
        }

        /// <summary>
        /// True when any active effect on the agent is a seal-ability effect whose
        /// mySealedAbilityId equals actionId; effects of other types never count. The int id from
        /// Tick widens to long for the comparison.
        /// </summary>
        public bool HasDisablingEffects(SimPlayerAgent agent, long actionId)
        {
            return agent.HasActiveEffectWithParams((SimEffectBehaviour effect) =>
            {
                SimSealAbilityBehaviour sealAbilityEffect = effect as SimSealAbilityBehaviour;
                if(sealAbilityEffect != null && sealAbilityEffect.mySealedAbilityId == actionId)
                {
                    return true;
                }
                return false;
            });
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectActionTalismanNode(this);
        }
    }
}
