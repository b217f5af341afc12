using System.Collections.Generic;
using BTree;

/// <summary>
///
/// The Selector composite ticks each child node in order.
/// If a given child succeeds or is running, the selector returns the same status;
/// if it fails, the next child is ticked, and the selector fails once every child has failed
/// </summary>
public class SelectorNode : CompositeNode
{
    [BehaviourTreeHideInInspector]
    public int m_CurrentChild = 0;

    public SelectorNode()
    {
        m_Children = new List<BehaviourTreeNode>();
        m_CurrentChild = 0;
    }

    public SelectorNode(SelectorNode node)
    {
        m_Children = new List<BehaviourTreeNode>();
        m_CurrentChild = node.m_CurrentChild;
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (m_Children.Count == 0)
        {
            return STATUS.STATE_COMPLETE;
        }

        while (true)
        {
            STATUS s = m_Children[m_CurrentChild].Tick(behaviourTree);

            if (s == STATUS.STATE_COMPLETE)
            {
                m_CurrentChild = 0;
                return STATUS.STATE_COMPLETE;
            }
            else if (s == STATUS.STATE_RUNNING)
            {
                return STATUS.STATE_RUNNING;
            }
            else if (s == STATUS.STATE_FAILED)
            {
                if (++m_CurrentChild >= m_Children.Count)
                {
                    m_CurrentChild = 0;
                    return STATUS.STATE_FAILED;
                }
            }
        }

    }

    public override BehaviourTreeNode Clone()
    {
        return new SelectorNode(this);
    }
}
