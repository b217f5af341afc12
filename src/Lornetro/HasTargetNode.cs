/*
 * Behaviour-tree condition that completes when the agent's target manager reports an enemy target
 * and fails otherwise, changing no state.
 */
namespace Lornetro
{
    public class HasTargetNode : SimAgentNode
    {
        public HasTargetNode() {}
        public HasTargetNode(HasTargetNode node) : base(node) {}

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent simAgent = GetSimAgent(behaviourTree);
            if (simAgent.targetManager.HasEnemyTarget())
            {
                return STATUS.STATE_COMPLETE;
            }
            return STATUS.STATE_FAILED;
        }

        public override BehaviourTreeNode Clone()
        {
            return new HasTargetNode(this);
        }
    }
}
