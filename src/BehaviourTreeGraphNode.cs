/*
 * Wraps one BehaviourTreeNode as an editor graph node. Child counts and edits pass straight to the
 * wrapped node, and child nodes are turned back into graph nodes through the owning GraphEditor's
 * context lookup.
 */
using System;
using BTree;
using UnityEngine;

public class BehaviourTreeGraphNode : IGraphNode
{
    public string NodeTypeName;
    /// <summary>
    /// Returned by GetContextType; it starts as the base BehaviourTreeNode type.
    /// </summary>
    public Type NodeType = typeof(BehaviourTreeNode);

    public BehaviourTreeGraphNode()
    {
    }

    public Rect DrawSize { get; set; }
    public GraphEditor GraphEditor { get; set; }
    public int Id { get; set; }
    public BehaviourTreeNode Node { get; set; }

    public object GetContext()
    {
        return Node;
    }

    public Type GetContextType()
    {
        return NodeType;
    }

    protected BehaviourTreeNode GetChild(int index)
    {
        return Node.GetChild(index);
    }

    protected void SetChild(int index, BehaviourTreeNode node)
    {
        Node.SetChild(index, node);
    }

    public int GetChildLimit()
    {
        return Node.GetChildLimit();
    }

    public int GetChildNumber()
    {
        return Node.GetChildNumber();
    }

    public IGraphNode GetChildGraphNode(int index)
    {
        return GraphEditor.GetGraphNodeByContext(Node.GetChild(index));
    }

    public void AddChild(IGraphNode graphNode)
    {
        Node.AddChild((BehaviourTreeNode)graphNode.GetContext());
    }

    public IGraphNode DeleteChild(int index)
    {
        // The graph node is looked up before removal, because afterwards the same index refers to
        // a different child or to none.
        IGraphNode graphNode = GetChildGraphNode(index);
        Node.RemoveChild(index);
        return graphNode;
    }

    public static void GreaterThan()
    {
    }
}
