/*
 * Adapts a BehaviourTree to the editor's IGraphTree interface. The tree itself is the graph
 * context, and setting the root unwraps a graph node's context into the tree's root node. The
 * node-added, node-deleted and node-connected notifications do nothing here. A static
 * breadth-first walk visits the underlying tree nodes directly, without going through graph nodes.
 */
using BTree;
using System;
using System.Collections.Generic;

public sealed class BehaviourTreeGraph : IGraphTree
{
    public BehaviourTreeGraph()
    {
    }

    /// <summary>
    /// Null until it is assigned or Reset creates a tree, so GetRootContext and SetRoot depend on
    /// one of those having run first.
    /// </summary>
    public BehaviourTree BehaviourTree { get; set; }

    public object GetRootContext()
    {
        return BehaviourTree.Root;
    }

    public void SetRoot(IGraphNode graphNode)
    {
        // The cast throws InvalidCastException when the graph node's context is not a
        // BehaviourTreeNode.
        BehaviourTree.Root = (BehaviourTreeNode)graphNode.GetContext();
    }

    public object GetContext()
    {
        return BehaviourTree;
    }

    public void Reset()
    {
        BehaviourTree = new BehaviourTree();
    }

    public void OnNodeAdded(IGraphNode graphNode)
    {
    }

    public void OnNodeDeleted(IGraphNode graphNode)
    {
    }

    public void OnNodesConnected(IGraphNode parent, IGraphNode child)
    {
    }

    #region Breath Walk

    static void WalkNodeHandler(BehaviourTreeNode node)
    {
    }

    static void WalkConnectionHandler(BehaviourTreeNode parent, BehaviourTreeNode child)
    {
    }

    public static void WalkBreadth(BehaviourTreeNode root, Action<BehaviourTreeNode> callbackNode, Action<BehaviourTreeNode, BehaviourTreeNode> callbackConnection)
    {
        // Null callbacks fall back to the empty handlers, so a caller may pass null for either
        // callback.
        callbackNode = callbackNode ?? WalkNodeHandler;
        callbackConnection = callbackConnection ?? WalkConnectionHandler;

        Queue<BehaviourTreeNode> frontier = new Queue<BehaviourTreeNode>();
        frontier.Enqueue(root);

        while (frontier.Count > 0)
        {
            BehaviourTreeNode node = frontier.Dequeue();
            if (node == null)
                continue;

            callbackNode(node);

            if (node.GetChildLimit() > 0)
            {
                int count = node.GetChildNumber();
                for (int i = 0; i < count; i++)
                {
                    BehaviourTreeNode child = node.GetChild(i);
                    if (child == null)
                        continue;

                    // The connection is reported before the child is queued, so each parent-child
                    // pair is reported before the child's own node callback runs.
                    callbackConnection(node, child);

                    frontier.Enqueue(child);
                }
            }
        }
    }

    #endregion
}
