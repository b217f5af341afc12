/*
 * Holds the editor's model of a node graph: graph nodes by id, the parent-child connections
 * between them, the root, the current selection and a pending action. Connection changes also call
 * the graph nodes' AddChild and DeleteChild, so the connection list and the underlying tree change
 * together. AddNode, DeleteNode and Reset keep three lookup maps in step. Selection drives
 * editing: choosing a child handle arms a connection, and the next SelectGraphNode completes it
 * or, after InsertConnection, splices a node into a parent's children.
 */
using System;
using System.Collections.Generic;
using BTree;

public partial class GraphEditor : IGraphEditor
{
    /// <summary>
    /// Means that no child handle is selected; SelectGraphNode also treats it as an invalid node
    /// id.
    /// </summary>
    const int k_InvalidChildHandle = -1;

    public readonly IList<IGraphNode> GraphNodeList = new List<IGraphNode>();
    public readonly IList<GraphNodeConnection> GraphNodeConnectionList = new List<GraphNodeConnection>();

    /// <summary>
    /// Receives root changes and add and delete notifications; AddNode, DeleteNode and SetRootNode
    /// use it without a null check, so it must be assigned before they run.
    /// </summary>
    public IGraphTree Graph;

    /// <summary>
    /// Null while no root is chosen; AddNode promotes the first node added while this is null.
    /// </summary>
    public int? RootGraphNodeId;

    int? _selectedGraphNodeId;
    int _selectedChildHandle = k_InvalidChildHandle;

    readonly IUniqueIdSet _uniqueIdSet = new IndexUniqueIdSet();
    /// <summary>
    /// These three maps are filled together in AddNode and emptied together in DeleteNode and
    /// Reset; the last one is keyed by each graph node's context object, so tree nodes can be
    /// mapped back to graph nodes.
    /// </summary>
    readonly IDictionary<IGraphNode, int> _idByNodeMap = new Dictionary<IGraphNode, int>();
    readonly IDictionary<int, IGraphNode> _nodeByIdMap = new Dictionary<int, IGraphNode>();
    readonly IDictionary<object, int> _graphNodeIdByNodeMap = new Dictionary<object, int>();
    /// <summary>
    /// Free-text metadata per node id; an id with no entry reads as null.
    /// </summary>
    readonly IDictionary<int, string> _nodeMetaMap = new Dictionary<int, string>();

    public GraphEditor()
    {
    }

    public IGraphNode SelectedGraphNode
    {
        get
        {
            // Also null when the selected id is no longer registered, because GetGraphNodeById
            // returns null for unknown ids.
            return _selectedGraphNodeId == null ? null : GetGraphNodeById(_selectedGraphNodeId.Value);
        }
    }

    public void Reset()
    {
        // Restarts id allocation along with clearing all nodes, connections and selection; the
        // underlying tree is reset only when Graph is set.
        _uniqueIdSet.Reset();

        RootGraphNodeId = null;
        PendingState = Pending.Nothing;

        _selectedGraphNodeId = null;
        _selectedChildHandle = k_InvalidChildHandle;

        GraphNodeList.Clear();
        GraphNodeConnectionList.Clear();
        _idByNodeMap.Clear();
        _nodeByIdMap.Clear();
        _graphNodeIdByNodeMap.Clear();
        _nodeMetaMap.Clear();

        if (Graph != null)
        {
            Graph.Reset();
        }
    }

    public int CreateUniqueId()
    {
        int uniqueId = _uniqueIdSet.Next();
        return uniqueId;
    }

    public string GetNodeMeta(int graphNodeId)
    {
        string meta; _nodeMetaMap.TryGetValue(graphNodeId, out meta);
        return meta;
    }

    public void SetNodeMeta(int graphNodeId, string meta)
    {
        // Null removes an existing entry; a null for an id without an entry stores a null value,
        // which still reads back as null.
        if (meta == null && _nodeMetaMap.ContainsKey(graphNodeId))
        {
            _nodeMetaMap.Remove(graphNodeId);
        }
        else
        {
            _nodeMetaMap[graphNodeId] = meta;
        }
    }

    public int GetNodeNumber()
    {
        return GraphNodeList.Count;
    }

    public int GetConnectionNumber()
    {
        return GraphNodeConnectionList.Count;
    }

    public void SetRootNode()
    {
        if (_selectedGraphNodeId == null)
            return;

        RootGraphNodeId = _selectedGraphNodeId;
        // Passes the root to the graph, so the underlying tree's root follows the editor's choice.
        Graph.SetRoot(GetGraphNodeById(RootGraphNodeId.Value));
    }

    public void DeselectGraphNode()
    {
        _selectedGraphNodeId = null;
        _selectedChildHandle = k_InvalidChildHandle;
        PendingState = Pending.Nothing;
    }

    public void SelectGraphNode(int graphNodeId)
    {
        // An id of -1 is ignored entirely, leaving the selection and the pending state unchanged.
        if (graphNodeId == k_InvalidChildHandle)
            return;

        // A child handle was armed earlier: the previously selected node becomes the parent and
        // the clicked node the child. AddConnection may refuse and return null, but the pending
        // state is cleared either way.
        if (PendingState == Pending.AddingConnection)
        {
            AddConnection(_selectedGraphNodeId.Value, graphNodeId);
            PendingState = Pending.Nothing;
            _selectedChildHandle = k_InvalidChildHandle;
        }

        // This check runs after the first branch has cleared the pending state, so at most one of
        // the two branches acts per call.
        if (PendingState == Pending.InsertConnection)
        {
            // Only a node without a parent can be inserted; otherwise the request is dropped and
            // only the selection changes.
            if (!HasConnectionChild(graphNodeId))
            {
                IGraphNode originParent = GetGraphNodeById(_selectedGraphNodeId.Value);
                IGraphNode originChild = originParent.GetChildGraphNode(_selectedChildHandle);

                int originParentId = GetIdByGraphNode(originParent);
                int originChildNumber = originParent.GetChildNumber();

                // Capture All Connection Children from OriginChild
                bool select = false;
                List<IGraphNode> generationCapture = new List<IGraphNode>();
                // Collects the child at the handle and every later sibling: with children A, B, C
                // and the handle on B, both B and C are captured.
                for (int i = 0; i < originChildNumber; i++)
                {
                    IGraphNode child = originParent.GetChildGraphNode(i);
                    if (child == originChild)
                        select = true;

                    if (select)
                        generationCapture.Add(child);
                }

                // Break Connections
                foreach (IGraphNode node in generationCapture)
                {
                    // Disconnecting starts only after the capture is complete, because each
                    // deletion shifts the parent's child indices that the capture loop reads.
                    int nodeId = GetIdByGraphNode(node);
                    DeleteConnection(originParentId, nodeId);
                }

                // Insert new node
                AddConnection(originParentId, graphNodeId);

                // Reconnect Generation nodes onto the original parent, after the inserted node
                foreach (IGraphNode node in generationCapture)
                {
                    // Each captured node goes back through AddConnection after the inserted node
                    // N, so in the example B and C are added to the parent again after N.
                    int nodeId = GetIdByGraphNode(node);
                    AddConnection(originParentId, nodeId);
                }

            }
            // Cleared whether or not the insert happened.
            PendingState = Pending.Nothing;
        }

        // Every call that passes the -1 check ends with the clicked node selected and no child
        // handle chosen.
        _selectedGraphNodeId = graphNodeId;
        _selectedChildHandle = k_InvalidChildHandle;
    }

    public void SelectGraphNodeChildHandle(int graphNodeId, int childHandleIndex)
    {
        if (childHandleIndex == k_InvalidChildHandle)
            return;

        // Arms a connection: the next SelectGraphNode on another node makes this node that node's
        // parent.
        PendingState = Pending.AddingConnection;

        _selectedGraphNodeId = graphNodeId;
        _selectedChildHandle = childHandleIndex;
    }

    public void DeselectGraphNodeChildHandle()
    {
        PendingState = Pending.Nothing;
        _selectedChildHandle = k_InvalidChildHandle;
    }

    public bool HasRoot()
    {
        bool result = RootGraphNodeId != null;
        return result;
    }

    public bool IsRoot(int graphNodeId)
    {
        bool result = RootGraphNodeId != null && RootGraphNodeId.Equals(graphNodeId);
        return result;
    }

    public bool HasSelection()
    {
        bool result = _selectedGraphNodeId != null;
        return result;
    }

    public bool HasSelectionChildHandle()
    {
        bool result = _selectedChildHandle != k_InvalidChildHandle;
        return result;
    }

    public bool IsSelected(int graphNodeId)
    {
        bool result = _selectedGraphNodeId != null && _selectedGraphNodeId.Equals(graphNodeId);
        return result;
    }

    public bool IsSelectedChildHandle(int childHandle)
    {
        bool result = _selectedChildHandle == childHandle;
        return result;
    }

    public bool IsSelectedNodeChildHandle(int graphNodeId, int childHandle)
    {
        bool result = IsSelected(graphNodeId) && _selectedChildHandle == childHandle;
        return result;
    }

    public bool HasConnection(int parentId, int childId)
    {
        foreach (GraphNodeConnection connection in GraphNodeConnectionList)
            if (connection.ParentId.Equals(parentId) && connection.ChildId.Equals(childId))
                return true;

        return false;
    }

    public bool GetConnection(int parentId, int childId, out GraphNodeConnection graphNodeConnection)
    {
        foreach (GraphNodeConnection connection in GraphNodeConnectionList)
        {
            if (connection.ParentId.Equals(parentId) && connection.ChildId.Equals(childId))
            {
                graphNodeConnection = connection;
                return true;
            }
        }
        graphNodeConnection = null;
        return false;
    }

    /// <summary>
    /// True when the node already has a parent; AddConnection uses this to give each node at most
    /// one parent.
    /// </summary>
    public bool HasConnectionChild(int childId)
    {
        foreach (GraphNodeConnection connection in GraphNodeConnectionList)
            if (connection.ChildId.Equals(childId))
                return true;

        return false;
    }

    public bool HasConnectionParent(int parentId)
    {
        foreach (GraphNodeConnection connection in GraphNodeConnectionList)
            if (connection.ParentId.Equals(parentId))
                return true;

        return false;
    }

    /// <summary>
    /// Records the pair in the list only, skipping the self-link and single-parent checks and never
    /// calling AddChild, so the underlying tree is unchanged; an existing equal pair is returned
    /// instead of being added twice.
    /// </summary>
    public GraphNodeConnection AddConnectionUnsafe(int parentId, int childId)
    {
        GraphNodeConnection connection;
        if (GetConnection(parentId, childId, out connection))
        {
            return connection;
        }

        connection = new GraphNodeConnection(parentId, childId);
        GraphNodeConnectionList.Add(connection);

        return connection;
    }

    public GraphNodeConnection AddConnection(int parentId, int childId)
    {
        // Rejects a self-link, a child that already has a parent, or a repeated pair, and returns
        // null in each case.
        if (parentId == childId)
            return null;

        if (HasConnectionChild(childId))
            return null;

        if (HasConnection(parentId, childId))
            return null;

        IGraphNode parent = GetGraphNodeById(parentId);
        IGraphNode child = GetGraphNodeById(childId);

        // The underlying tree is linked before the connection is recorded.
        parent.AddChild(child);

        GraphNodeConnection connection = new GraphNodeConnection(parentId, childId);
        GraphNodeConnectionList.Add(connection);

        return connection;
    }

    public GraphNodeConnection DeleteConnection()
    {
        if (HasSelection() && HasSelectionChildHandle())
        {
            // Resolves the child through the selected handle index and then deletes by ids; the
            // selection is cleared afterwards whether or not anything was deleted, and the result
            // is always null.
            IGraphNode parent = GetGraphNodeById(_selectedGraphNodeId ?? -1);
            IGraphNode child = parent.GetChildGraphNode(_selectedChildHandle);
            DeleteConnection(_selectedGraphNodeId.Value, child.Id);
        }

        DeselectGraphNode();

        return null;
    }

    public GraphNodeConnection DeleteConnection(int parentId, int childId)
    {
        foreach (GraphNodeConnection connection in GraphNodeConnectionList)
        {
            if (connection.ParentId == parentId && connection.ChildId == childId)
            {
                // Returning right after the removal stops the foreach before it can continue over
                // the changed list.
                DeleteConnection(connection);
                return connection;
            }
        }
        return null;
    }

    public void DeleteConnection(GraphNodeConnection connection)
    {
        IGraphNode parent = GetGraphNodeById(connection.ParentId);
        int childNumber = parent.GetChildNumber();
        // Finds the child's position in the parent by id, because DeleteChild works by index.
        for (int i = 0; i < childNumber; i++)
        {
            IGraphNode child = parent.GetChildGraphNode(i);
            if (child.Id.Equals(connection.ChildId))
            {
                parent.DeleteChild(i);
                break;
            }
        }

        // List.Remove matches through the pair's Equals, so it removes the first connection with
        // the same ids.
        GraphNodeConnectionList.Remove(connection);
    }

    public void InsertConnection()
    {
        PendingState = Pending.InsertConnection;
    }

    public int AddNode(IGraphNode graphNode)
    {
        int graphNodeId = graphNode.Id;

        GraphNodeList.Add(graphNode);
        _idByNodeMap[graphNode] = graphNodeId;
        _nodeByIdMap[graphNodeId] = graphNode;
        // Keyed by the context object, so GetGraphNodeByContext can map a tree node back to this
        // graph node.
        _graphNodeIdByNodeMap[graphNode.GetContext()] = graphNodeId;

        // Selecting runs any pending connection or insert against the new node. It must come
        // before SetRootNode, which reads the selection.
        SelectGraphNode(graphNodeId);

        if (!HasRoot())
        {
            SetRootNode();
        }

        _uniqueIdSet.Notify(graphNodeId);
        Graph.OnNodeAdded(graphNode);

        return graphNodeId;
    }

    public IGraphNode DeleteNode()
    {
        if (_selectedGraphNodeId == null)
        {
            return null;
        }

        IGraphNode graphNode = DeleteNode(_selectedGraphNodeId.Value);
        DeselectGraphNode();

        return graphNode;
    }

    public IGraphNode DeleteNode(int graphNodeId)
    {
        IGraphNode graphNode = GetGraphNodeById(graphNodeId);

        // Accumulate connections scheduled for removal
        LinkedList<GraphNodeConnection> discardedConnections = null;
        // Connections are collected first because DeleteConnection removes them from
        // GraphNodeConnectionList, and changing a List during foreach throws
        // InvalidOperationException.
        foreach (GraphNodeConnection connection in GraphNodeConnectionList)
        {
            if (connection.ParentId.Equals(graphNodeId) || connection.ChildId.Equals(graphNodeId))
            {
                if (discardedConnections == null)
                    discardedConnections = new LinkedList<GraphNodeConnection>();

                discardedConnections.AddLast(connection);
            }
        }

        // Delete connections
        if (discardedConnections != null)
        {
            foreach (GraphNodeConnection connection in discardedConnections)
            {
                DeleteConnection(connection.ParentId, connection.ChildId);
            }
            discardedConnections.Clear();
            discardedConnections = null;
        }

        // Delete Node
        GraphNodeList.Remove(graphNode);
        _idByNodeMap.Remove(graphNode);
        _nodeByIdMap.Remove(graphNode.Id);
        _graphNodeIdByNodeMap.Remove(graphNode.GetContext());
        _nodeMetaMap.Remove(graphNode.Id);

        // Update Root
        if (IsRoot(graphNode.Id))
        {
            // Only the editor's root id is cleared, so the next AddNode promotes its node to root.
            RootGraphNodeId = null;
        }

        Graph.OnNodeDeleted(graphNode);

        return graphNode;
    }

    public int GetIdByGraphNode(IGraphNode key)
    {
        // Throws KeyNotFoundException for an unregistered node, unlike GetGraphNodeById, which
        // returns null.
        return _idByNodeMap[key];
    }

    public IGraphNode GetGraphNodeById(int key)
    {
        IGraphNode graphNode; _nodeByIdMap.TryGetValue(key, out graphNode);
        return graphNode;
    }

    public IGraphNode GetGraphNodeByContext(object node)
    {
        // Throws KeyNotFoundException when AddNode never registered the context object.
        int graphNodeId = _graphNodeIdByNodeMap[node];
        IGraphNode graphNode = _nodeByIdMap[graphNodeId];
        return graphNode;
    }
}
