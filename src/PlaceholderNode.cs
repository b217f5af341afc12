/*
 * A composite node whose Tick always returns failure and never ticks any children.
 */
using BTree;

public sealed class PlaceholderNode : CompositeNode
{
    public PlaceholderNode()
    {
        m_Children = new System.Collections.Generic.List<BehaviourTreeNode>();
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        return STATUS.STATE_FAILED;
    }
}
