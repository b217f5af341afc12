/// <summary>
/// Fills a graph editor from an existing BehaviourTree. Load resets the editor and installs a
/// BehaviourTreeGraph for the tree. It then walks the tree from Root twice: first to add a graph
/// node with a fresh id for each tree node, then to link them, because connections are found by
/// node context and need every node already added. _graphEditor is set only while Load runs.
/// </summary>
public class BehaviourTreeGraphEditorLoader
{
    public GraphEditor _graphEditor;
    
    public int _currentPositionNodeIndex;

    public void Load(GraphEditor graphEditor, BTree.BehaviourTree behaviourTree)
    {
        this._graphEditor = graphEditor;

		this._currentPositionNodeIndex = 0;

        BehaviourTreeGraph graph = new BehaviourTreeGraph();
        graph.BehaviourTree = behaviourTree;
        
        this._graphEditor.Reset();
        this._graphEditor.Graph = graph;

        // nodes
        BehaviourTreeGraph.WalkBreadth(
            behaviourTree.Root,
            AddNode,
            null);

        // connections
        BehaviourTreeGraph.WalkBreadth(
            behaviourTree.Root,
            null,
            AddConnectionUnsafe);

        this._graphEditor = null;
    }

    private void AddNode(BehaviourTreeNode node)
    {
        // Ids come from CreateUniqueId, because a runtime tree carries no saved ids.
        int id = this._graphEditor.CreateUniqueId();
        System.Type nodeType = node.GetType();
        BehaviourTreeGraphNode graphNode = new BehaviourTreeGraphNode
        {
            Id = id,
            Node = node,
            NodeType = nodeType,
            NodeTypeName = nodeType.ToString(),
            GraphEditor = this._graphEditor
        };
        this._graphEditor.AddNode(graphNode);
    }

    private void AddConnectionUnsafe(BehaviourTreeNode parent, BehaviourTreeNode child)
    {
        // Both nodes must have been added during the first walk for these lookups to find them.
        IGraphNode graphNodeParent = this._graphEditor.GetGraphNodeByContext(parent);
        IGraphNode graphNodeChild = this._graphEditor.GetGraphNodeByContext(child);
        
        this._graphEditor.AddConnectionUnsafe(graphNodeParent.Id, graphNodeChild.Id);
    }
}
