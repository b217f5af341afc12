using System.Collections.Generic;

/// <summary>
/// A node with any number of children, ticked in the order they were added.
/// </summary>
public abstract class CompositeNode : BehaviourTreeNode
{
    protected STATUS m_ReturnStatus = STATUS.STATE_COMPLETE;

    public CompositeNode()
    {
    }

    public override int GetChildLimit()
    {
        return int.MaxValue;
    }
}
