using BTree;

/// <summary>
/// A node with a single child whose status it passes on or changes.
/// </summary>
public class DecoratorNode : BehaviourTreeNode
{
    public DecoratorNode()
    {
    }

    public DecoratorNode(DecoratorNode node)
        : base(node)
    {
    }

    protected BehaviourTreeNode Child
    {
        get { return GetChild(0); }
    }

    public override int GetChildLimit()
    {
        return 1;
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        BehaviourTreeNode child = Child;
        if (child == null)
            return STATUS.STATE_COMPLETE;

        return child.Tick(behaviourTree);
    }
}
