/*
 * Behaviour-tree condition that completes when any character of the agent's faction is dead but
 * not permanently dead. The first tick reads the agent id from the blackboard, finds that agent's
 * faction and stores the faction's character list in _team. Later ticks only rescan that stored
 * list.
 */
using System.Collections.Generic;

namespace Lornetro
{
    public sealed class HasDeadAlliesNode : BehaviourTreeNode
    {
        public BTree.BlackboardKey bbAgentId = new BTree.BlackboardKey("$AgentId");

        /// <summary>
        /// Filled on the first tick and never reset, so a node instance keeps the team it first
        /// resolved; the copy constructor leaves it null, so each clone resolves its own.
        /// </summary>
        private List<SimPlayerAgent> _team;

        public HasDeadAlliesNode() {}
        public HasDeadAlliesNode(HasDeadAlliesNode node)
        {
            bbAgentId = node.bbAgentId.Clone();
        }

        public override BehaviourTreeNode Clone()
        {
            return new HasDeadAlliesNode(this);
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            if (_team == null)
            {
                BlackSimManager simManager = GetSimManager(behaviourTree);
                int agentId = behaviourTree.GetBlackboardValue<int>(bbAgentId);
                SimPlayerAgent agent = simManager.GetAgentByID(agentId);
                _team = simManager.GetCharactersOfFaction(agent.faction);
            }

            foreach (SimPlayerAgent agent in _team)
            {
                // A teammate with isDead true and isPermDead false completes the node; one with
                // both flags true is ignored.
                if (agent.isDead && !agent.isPermDead)
                {
                    return STATUS.STATE_COMPLETE;
                }
            }
            return STATUS.STATE_FAILED;
        }

        private BlackSimManager GetSimManager(BTree.BehaviourTree behaviourTree)
        {
            // The cast is direct, so a tree that is not a BlackBehaviourTree throws
            // InvalidCastException here.
            return ((BlackBehaviourTree)behaviourTree).simManager;
        }
    }
}
