/*
 * Behaviour-tree chance check that draws a number between min and max from the sim manager's Rng
 * and completes when the roll falls below a threshold. The threshold is the node's own field or,
 * when useBB is set, the blackboard value under bbThreshold, read again on every tick.
 */
namespace Lornetro
{
    public class RollDiceNode : SimAgentNode
    {
        public int threshold;
        public int min;
        public int max;
        public bool useBB;

        public BTree.BlackboardKey bbThreshold = new BTree.BlackboardKey("$bbThreshold");
        public RollDiceNode() { }

        public RollDiceNode(RollDiceNode node) : base(node)
        {
            this.bbThreshold = new BTree.BlackboardKey("$bbThreshold");
            this.threshold = node.threshold;
            this.min = node.min;
            this.max = node.max;
            this.useBB = node.useBB;
            this.bbThreshold = node.bbThreshold.Clone();
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            BlackSimManager simManager = GetSimManager(behaviourTree);

            int compareVal;
            if (useBB)
            {
                compareVal = behaviourTree.GetBlackboardValue<int>(bbThreshold);
            }
            else
            {
                compareVal = threshold;
            }

            // The comparison is strict: with a threshold of 30, a roll of 29 completes and a roll
            // of 30 fails. Every tick takes one draw from simManager.Rng, whether or not the roll
            // passes.
            int result = simManager.Rng.Next(min, max);
            if (result < compareVal)
            {
                return STATUS.STATE_COMPLETE;
            }
            return STATUS.STATE_FAILED;
        }

        public override BehaviourTreeNode Clone()
        {
            return new RollDiceNode(this);
        }
    }
}
