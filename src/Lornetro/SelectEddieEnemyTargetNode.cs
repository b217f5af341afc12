/*
 * Targets the character that GetEddieForFaction returns for the agent's enemy faction. When one
 * exists, its object id is written to bbTargetEnemyId and it becomes the agent's enemy target.
 * When none exists, the node fails and changes nothing.
 */
namespace Lornetro
{
    public class SelectEddieEnemyTargetNode : SimAgentNode
    {
        public BTree.BlackboardKey bbTargetEnemyId = new BTree.BlackboardKey("$TargetEnemyId");

        public SelectEddieEnemyTargetNode() { }

        public SelectEddieEnemyTargetNode(SelectEddieEnemyTargetNode node) : base(node)
        {
            bbTargetEnemyId = new BTree.BlackboardKey("$TargetEnemyId");
            bbTargetEnemyId = node.bbTargetEnemyId.Clone();
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent agent = GetSimAgent(behaviourTree);
            BlackSimManager simManager = GetSimManager(behaviourTree);
            FactionType enemyFaction = simManager.GetEnemyFaction(agent.faction);
            SimPlayerAgent eddie = simManager.GetEddieForFaction(enemyFaction);
            if (eddie == null)
            {
                return STATUS.STATE_FAILED;
            }

            behaviourTree.SetBlackboardEntryByType<int>(bbTargetEnemyId, eddie.GetObjectId());
            agent.targetManager.SetEnemyTarget(eddie);
            return STATUS.STATE_COMPLETE;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectEddieEnemyTargetNode(this);
        }
    }
}
