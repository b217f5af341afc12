/*
 * Base class of tree nodes. Each node holds a child list whose size GetChildLimit caps; the limit
 * is zero by default, so a node takes no children unless a subclass raises it. Tick is abstract
 * and returns the node's STATUS.
 */
using System.Collections.Generic;
using BTree;

public abstract class BehaviourTreeNode : BehaviourTreeInternal.BehaviourTreeElement
{
    protected List<BehaviourTreeNode> m_Children;

    public BehaviourTreeNode()
    {
        m_Children = new List<BehaviourTreeNode>();
    }

    /// <summary>
    /// Takes nothing from the given node; the new node starts with no children.
    /// </summary>
    public BehaviourTreeNode(BehaviourTreeNode node)
    {
        m_Children = new List<BehaviourTreeNode>();
    }

    public abstract STATUS Tick(BehaviourTree behaviourTree);

    /// <summary>
    /// Copies this node without its children; BehaviourTreeClone gives the copy its cloned children.
    /// </summary>
    public virtual BehaviourTreeNode Clone()
    {
        BehaviourTreeNode node = (BehaviourTreeNode)MemberwiseClone();
        // MemberwiseClone shares the list reference, so a new list keeps children added to the
        // copy out of the original.
        node.m_Children = new List<BehaviourTreeNode>();
        return node;
    }

    public virtual int GetChildLimit()
    {
        return 0;
    }

    public int GetChildNumber()
    {
        return m_Children == null ? 0 : m_Children.Count;
    }

    public BehaviourTreeNode GetChild(int index)
    {
        if (m_Children == null || index < 0 || index >= m_Children.Count)
            return null;

        return m_Children[index];
    }

    public void SetChild(int index, BehaviourTreeNode node)
    {
        // An index equal to the count appends through AddChild, which may refuse the node at the
        // limit without any sign here.
        if (index == m_Children.Count)
            AddChild(node);
        else
            m_Children[index] = node;
    }

    public bool AddChild(BehaviourTreeNode node)
    {
        if (m_Children == null)
            m_Children = new List<BehaviourTreeNode>();

        if (node == null || m_Children.Count >= GetChildLimit())
            return false;

        m_Children.Add(node);
        return true;
    }

    public BehaviourTreeNode RemoveChild(int index)
    {
        // An out-of-range index returns null and removes nothing.
        BehaviourTreeNode node = GetChild(index);
        if (node != null)
            m_Children.RemoveAt(index);

        return node;
    }
}
