/*
 * Saves and loads a behaviour-tree graph editor as JSON, and can also build a runtime
 * BehaviourTree straight from the stored data without an editor. Encode copies the editor state
 * into a GraphData made of parallel arrays and serializes it with JsonWriter: parameter keys,
 * types and values; node field names and values; connection parents and children; and node ids,
 * comments and positions. Decode and CreateBehaviourTree read those arrays index by index, so
 * entry n of each parallel array must describe the same item. The four Enable flags set in the
 * constructor choose which sections are written and read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BTree;
using BTree.json;
using JsonFx.Json;
using online.common.services.photon;

public class BehaviourTreeCodecJson : BehaviourTreeGraphEditorCodec
{
    /// <summary>
    /// Converts between values and their text form: GetKey gives the type name stored for a
    /// blackboard entry, and TryParse turns stored text back into a value of a given type.
    /// </summary>
    private readonly MappedParser _parser = new MappedParser();
    /// <summary>
    /// Resolves stored node type names to types; the constructor calls CompileTypes before any
    /// lookup.
    /// </summary>
    private readonly IGraphNodeConstructor _constructor = new GraphNodeConstructor<BehaviourTreeNode>();

    /// <summary>
    /// Passed along with a stored type name to ReflectionCache.Instance.GetType when blackboard
    /// parameter types are resolved.
    /// </summary>
    static readonly string[] Namespaces = new string[] { AuthenticatePhotonClientResponse.StopAllConnections("◺◐◚◝◌◄", 9641), string.Empty };

    public BehaviourTreeCodecJson()
    {
        EnableBlackboard = true;
        EnableNodes = true;
        EnableConnections = true;
        EnableEditor = true;

        // Decode and CreateBehaviourTree look node types up through _constructor, so the types are
        // compiled once here, before any load.
        this._constructor.CompileTypes();
    }

    public override string FileExtension
    {
        get { return AuthenticatePhotonClientResponse.StopAllConnections("∜∅∙∘", 8822); }
    }

    public override void Encode(GraphEditor graphEditor, Stream stream)
    {
        GraphData resource;
        // All sections are copied into the resource first, so serialization works on plain arrays
        // rather than on live editor objects.
        this.EncodeResource(graphEditor, out resource);
        string output = JsonWriter.Serialize(resource);
        StreamWriter writer = new StreamWriter(stream);
        writer.Write(output);
        // Flush pushes the buffered text into the stream; the writer is not disposed, so the
        // caller's stream stays open and remains the caller's to close.
        writer.Flush();
    }

    public override void Decode(GraphEditor graphEditor, Stream stream)
    {
        var reader = new JsonReader(stream);
        var resource = reader.Deserialize<GraphData>();
        // DecodeResource calls graphEditor.Reset before it adds anything.
        this.DecodeResource(graphEditor, resource);
    }
    
    /// <summary>
    /// Fills each section only when its flag is set. A section that is not filled stays null, and
    /// the readers treat a null section as absent.
    /// </summary>
    void EncodeResource(GraphEditor graphEditor, out GraphData resource)
    {
        resource = new GraphData();

        // write parameters into the resource
        if (this.EnableBlackboard)
        {
            // The graph context is cast to BehaviourTree, so this only works for graphs whose
            // context is a behaviour tree.
            BehaviourTree behaviourTree = (BehaviourTree)graphEditor.Graph.GetContext();
            Blackboard blackboard = behaviourTree.Blackboard;

            // build uninitialized storage
            if (blackboard.Entries.Count > 0)
            {
                // The three arrays are sized to the entry count and filled at the same index, so
                // Keys[n], TypeNames[n] and Values[n] describe one entry. With no entries they
                // stay null and the loop below does not run.
                resource.Parameters = new Parameters();
                resource.Parameters.Keys = new string[blackboard.Entries.Count];
                resource.Parameters.TypeNames = new string[blackboard.Entries.Count];
                resource.Parameters.Values = new string[blackboard.Entries.Count];
            }

            int entryIndex = 0;
            foreach (KeyValuePair<int, BlackboardEntry> kvp in blackboard.Entries)
            {
                int key = kvp.Key;
                BlackboardEntry entry = kvp.Value;

                // The registered name is stored instead of the integer key; loading registers the
                // name again and takes whatever integer key RegisterKey returns.
                resource.Parameters.Keys[entryIndex] = blackboard.GetRegistrationName(key);
                resource.Parameters.TypeNames[entryIndex] = this._parser.GetKey(entry.ValueType);
                // A null value is written as null; loading treats null and empty text alike and
                // registers the key without inserting a value.
                resource.Parameters.Values[entryIndex] = entry.Value == null ? null : entry.Value.ToString();
                ++entryIndex;
            }
        }

        // write nodes and connections into the resource
        if (this.EnableNodes || this.EnableConnections)
        {
            // -1 marks a missing root. DecodeResource checks for it before selecting a root, and
            // CreateBehaviourTree's lookup simply finds no node for it.
            resource.RootId = graphEditor.RootGraphNodeId ?? -1;
        }

        // build nodes
        if (this.EnableNodes)
        {
            if (graphEditor.GraphNodeList.Count > 0)
            {
                resource.Nodes = new Node[graphEditor.GraphNodeList.Count];
            }

            // fieldNameList and fieldValueList are reused for every node; ToArray copies them
            // before the next Clear, so each node keeps its own arrays.
            List<Node> nodeList = new List<Node>();
            List<string> fieldNameList = new List<string>();
            List<string> fieldValueList = new List<string>();

            foreach (IGraphNode graphNode in graphEditor.GraphNodeList)
            {
                BehaviourTreeNode contextNode = (BehaviourTreeNode)graphNode.GetContext();
                ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(contextNode.GetType());

                Node node = new Node();
                node.Id = graphNode.Id;
                // The type's ToString text is stored and later passed to _constructor.GetType to
                // recreate the node.
                node.TypeName = graphNode.GetContextType().ToString();

                fieldNameList.Clear();
                fieldValueList.Clear();

                foreach (ReflectionCache.MemberEntry memberEntry in typeEntry.members)
                {
                    string name = memberEntry.name;

                    // A member without a name could not be matched by name when loading, so it is
                    // skipped.
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }

                    // Values are saved as display text, and loading parses the same text back with
                    // TryParse for the member's type.
                    string value = ReflectionCacheTools.GetDisplayValue(memberEntry, contextNode);

                    fieldNameList.Add(name);
                    fieldValueList.Add(value);
                }

                node.FieldNames = fieldNameList.ToArray();
                node.FieldValues = fieldValueList.ToArray();

                nodeList.Add(node);
            }

            resource.Nodes = nodeList.ToArray();
        }

        // build connections
        if (this.EnableConnections)
        {
            if (graphEditor.GraphNodeConnectionList.Count > 0)
            {
                resource.Connections = new Connections();
                // Parents[n] and Children[n] together form one link; for example, links 1→2 and
                // 1→3 are saved as Parents {1, 1} and Children {2, 3}.
                resource.Connections.Parents = new int[graphEditor.GraphNodeConnectionList.Count];
                resource.Connections.Children = new int[graphEditor.GraphNodeConnectionList.Count];
            }

            int connectionIndex = 0;
            foreach (GraphNodeConnection connection in graphEditor.GraphNodeConnectionList)
            {
                resource.Connections.Parents[connectionIndex] = connection.ParentId;
                resource.Connections.Children[connectionIndex] = connection.ChildId;
                ++connectionIndex;
            }
        }
        
        // build meta information
        if (EnableEditor)
        {
            if (graphEditor.GraphNodeList.Count > 0)
            {
                // Ids, Comments, Xs and Ys are parallel arrays in GraphNodeList order, so Ids[n]
                // names the node the other three entries belong to.
                resource.Meta = new NodeMetas();
                resource.Meta.Ids = new int[graphEditor.GraphNodeList.Count];
                resource.Meta.Comments = new string[graphEditor.GraphNodeList.Count];
                resource.Meta.Xs = new float[graphEditor.GraphNodeList.Count];
                resource.Meta.Ys = new float[graphEditor.GraphNodeList.Count];
            }

            int index = 0;
            foreach (IGraphNode graphNode in graphEditor.GraphNodeList)
            {
                resource.Meta.Ids[index] = graphNode.Id;
                resource.Meta.Comments[index] = graphEditor.GetNodeMeta(graphNode.Id);

                // hard cast, since there are no other graph node types yet..
                BehaviourTreeGraphNode behaviourTreeGraphNode = (BehaviourTreeGraphNode)graphNode;
                // Only the top-left corner of DrawSize is saved; loading rebuilds the rectangle at
                // a fixed 100 by 50 size.
                resource.Meta.Xs[index] = behaviourTreeGraphNode.DrawSize.xMin;
                resource.Meta.Ys[index] = behaviourTreeGraphNode.DrawSize.yMin;

                // cleaning nulls..
                if (string.IsNullOrEmpty(resource.Meta.Comment))
                {
                    resource.Meta.Comment = null;
                }

                ++index;
            }
        }
    }
    
    /// <summary>
    /// Builds a runtime BehaviourTree from stored data without any editor. It adds blackboard
    /// parameters first, then nodes keyed by their saved id, then the root, then child links. When
    /// doBlackboardRegistration is true, each node with fields goes to
    /// BlackboardRegistration.RegisterNode after its fields are set.
    /// </summary>
    public BehaviourTree CreateBehaviourTree(GraphData resource, bool doBlackboardRegistration)
    {
        // Maps each saved node id to the node created for it; the root and connection steps look
        // nodes up here, so they must run after the node pass.
        IDictionary<int, BehaviourTreeNode> graphNodeFix = new Dictionary<int, BehaviourTreeNode>();
        BehaviourTree behaviourTree = new BehaviourTree();

        bool hasParameters = resource.Parameters != null;

        // parameters
        if (this.EnableBlackboard && hasParameters)
        {
            Blackboard blackboard = behaviourTree.Blackboard;
            // The three parameter arrays are read at the same index n, so TypeNames and Values
            // must be at least as long as Keys.
            for (int i = resource.Parameters.Keys.Length, n = 0; n < i; n++)
            {
                string key = resource.Parameters.Keys[n];
                string typeName = resource.Parameters.TypeNames[n];
                string value = resource.Parameters.Values[n];

                bool hasValue = !string.IsNullOrEmpty(value);

                // A type name that cannot be resolved falls back to object, so the key is still
                // registered.
                System.Type type = ReflectionCache.Instance.GetType(Namespaces, typeName) ?? typeof(object);

                int knownKey = blackboard.RegisterKey(key, type);

                // An empty or null value registers the key without inserting an entry. TryParse's
                // return value is not checked, so typedValue is inserted as the parser left it.
                if (hasValue)
                {
                    object typedValue;
                    this._parser.TryParse(type, value, out typedValue);
                    
                    blackboard.InsertEntry(knownKey, typedValue);
                }
            }
        }
        
        // nodes
        bool hasNodes = resource.Nodes != null;

        if (this.EnableNodes && hasNodes)
        {
            foreach (Node node in resource.Nodes)
            {
                string nodeTypeName = node.TypeName;

                // An unknown type name becomes a PlaceholderNode, so one unresolved type does not
                // stop the rest of the tree from loading.
                System.Type nodeType = this._constructor.GetType(nodeTypeName) ?? typeof(PlaceholderNode);
                
                BehaviourTreeNode behaviourTreeNode = Activator.CreateInstance(nodeType) as BehaviourTreeNode;
                // Assigning by index means that if an id is repeated, the map keeps the later
                // node.
                graphNodeFix[node.Id] = behaviourTreeNode;

                // A node with no fields keeps its default values and also skips blackboard
                // registration, because continue jumps past the RegisterNode call below.
                if ((node.FieldNames == null) || (node.FieldNames.Length <= 0))
                {
                    continue;
                }

                ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(nodeType);
                IDictionary<string, ReflectionCache.MemberEntry> membersByName = typeEntry.membersByName;

                // FieldNames[n] pairs with FieldValues[n]. Empty values and names with no matching
                // member are skipped, which leaves those members at their defaults.
                for (int i = node.FieldNames.Length, n = 0; n < i; n++)
                {
                    string fieldName = node.FieldNames[n];
                    string fieldValue = node.FieldValues[n];

                    bool hasFieldValue = !string.IsNullOrEmpty(fieldValue);
                    if (!hasFieldValue)
                    {
                        continue;
                    }

                    ReflectionCache.MemberEntry memberEntry;
                    if (!membersByName.TryGetValue(fieldName, out memberEntry))
                    {
                        continue;
                    }

                    System.Type memberType = memberEntry.type;

                    object typedValue;
                    this._parser.TryParse(memberType, fieldValue, out typedValue);

                    memberEntry.SetValue(behaviourTreeNode, typedValue);
                }

                if (doBlackboardRegistration)
                {
                    BlackboardRegistration.RegisterNode(behaviourTree.Blackboard, behaviourTreeNode);
                }
            }
        }

        // root
        BehaviourTreeNode root;
        // TryGetValue leaves root null when RootId (for example -1) matches no loaded node, and
        // the tree then has no root.
        graphNodeFix.TryGetValue(resource.RootId, out root);
        behaviourTree.Root = root;

        // connections
        bool hasConnections = resource.Connections != null;

        if (this.EnableConnections && hasConnections)
        {
            for (int i = resource.Connections.Parents.Length, n = 0; n < i; n++)
            {
                int parent = resource.Connections.Parents[n];
                int child = resource.Connections.Children[n];

                // Every connection id must be the id of a node loaded above, or the dictionary
                // indexer throws KeyNotFoundException.
                BehaviourTreeNode graphNodeFixParent = graphNodeFix[parent];
                BehaviourTreeNode graphNodeFixChild = graphNodeFix[child];

                // Children are added in the order the connections were saved.
                graphNodeFixParent.AddChild(graphNodeFixChild);
            }
        }
        
        return behaviourTree;
    }

    /// <summary>
    /// Rebuilds the editor in this order: parameters, nodes, root, connections, meta. Connections
    /// and meta look nodes up by id, so they must come after the node pass.
    /// </summary>
    void DecodeResource(GraphEditor graphEditor, GraphData resource)
    {
        graphEditor.Reset();

        bool hasParameters = resource.Parameters != null;

        // parameters
        if (this.EnableBlackboard && hasParameters)
        {
            // Parameters go into the blackboard of the editor's current graph context, which is
            // cast to BehaviourTree.
            BehaviourTree behaviourTree = (BehaviourTree)graphEditor.Graph.GetContext();
            Blackboard blackboard = behaviourTree.Blackboard;

            for (int i = resource.Parameters.Keys.Length, n = 0; n < i; n++)
            {
                string key = resource.Parameters.Keys[n];
                string typeName = resource.Parameters.TypeNames[n];
                string value = resource.Parameters.Values[n];

                bool hasValue = !string.IsNullOrEmpty(value);

                System.Type type = ReflectionCache.Instance.GetType(Namespaces, typeName) ?? typeof(object);

                int knownKey = blackboard.RegisterKey(key, type);

                if (hasValue)
                {
                    object typedValue;
                    this._parser.TryParse(type, value, out typedValue);

                    blackboard.InsertEntry(knownKey, typedValue);
                }
            }
        }

        // nodes
        bool hasNodes = resource.Nodes != null;

        if (this.EnableNodes && hasNodes)
        {
            foreach (Node node in resource.Nodes)
            {
                int nodeId = node.Id;
                string nodeTypeName = node.TypeName;

                // Unlike CreateBehaviourTree, an unknown type is logged before falling back to
                // PlaceholderNode. NodeTypeName is then set to the placeholder's name so the
                // stored name matches the created type.
                System.Type nodeType = this._constructor.GetType(nodeTypeName);
                if (nodeType == null)
                {
                    GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("⚮⚪⚰⚰⚪⚭⚤⛣⚭⚬⚧⚦⛣⚷⚺⚳⚦⛹⛣", 9923) + (nodeTypeName ?? string.Empty));
                    
                    nodeType = typeof(PlaceholderNode);
                    nodeTypeName = nodeType.FullName;
                }

                // The saved id is reused as is, so the connection and meta ids in the same
                // resource still point at the right nodes.
                BehaviourTreeGraphNode graphNode = new BehaviourTreeGraphNode
                {
                    GraphEditor = graphEditor,
                    Id = nodeId,
                    Node = Activator.CreateInstance(nodeType) as BehaviourTreeNode,
                    NodeType = nodeType,
                    NodeTypeName = nodeTypeName
                };

                // Only a null FieldNames array skips this block; the node is added either way.
                if (node.FieldNames != null)
                {
                    // insert values..
                    ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(graphNode.GetContextType());

                    IDictionary<string, ReflectionCache.MemberEntry> nameMembers = typeEntry.membersByName;

                    for (int i = node.FieldNames.Length, n = 0; n < i; n++)
                    {
                        string fieldName = node.FieldNames[n];
                        string fieldValue = node.FieldValues[n];

                        bool hasFieldValue = !string.IsNullOrEmpty(fieldValue);
                        if (!hasFieldValue)
                        {
                            continue;
                        }

                        ReflectionCache.MemberEntry memberEntry;
                        // A saved name with no matching member on the type is logged and skipped,
                        // which leaves that member at its default.
                        if (!nameMembers.TryGetValue(fieldName, out memberEntry))
                        {
                            GARLETORDebug.LogError(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("", 6823), nodeTypeName, fieldName));
                            continue;
                        }

                        System.Type memberType = memberEntry.type;

                        object typedValue;
                        this._parser.TryParse(memberType, fieldValue, out typedValue);
                        
                        // Values are written into the tree node behind graphNode, reached through
                        // GetContext.
                        memberEntry.SetValue(graphNode.GetContext(), typedValue);
                    }
                }

                graphEditor.AddNode(graphNode);
            }

            // The root is chosen by selecting the node and then calling SetRootNode, after every
            // node is added so the id can be found.
            if (resource.RootId != -1)
            {
                graphEditor.SelectGraphNode(resource.RootId);
                graphEditor.SetRootNode();
            }
        }

        // connections
        bool hasConnections = resource.Connections != null;

        if (this.EnableConnections && hasConnections)
        {
            for (int i = resource.Connections.Parents.Length, n = 0; n < i; n++)
            {
                int parent = resource.Connections.Parents[n];
                int child = resource.Connections.Children[n];

                // AddConnection takes the saved ids, which are the same ids given to the nodes
                // above.
                graphEditor.AddConnection(parent, child);
            }
        }

        // meta
        bool hasMeta = resource.Meta != null;

        if (this.EnableEditor && hasMeta)
        {
            // Each Ids[n] must name a node added above, because the node from GetGraphNodeById is
            // cast and used without a null check.
            for (int i = resource.Meta.Ids.Length, n = 0; n < i; n++)
            {
                int metaId = resource.Meta.Ids[n];
                string comment = resource.Meta.Comments[n];
                float x = resource.Meta.Xs[n];
                float y = resource.Meta.Ys[n];

                IGraphNode graphNode = graphEditor.GetGraphNodeById(metaId);
                
                // hard cast, since there are no other graph node types yet..
                BehaviourTreeGraphNode behaviourTreeGraphNode = (BehaviourTreeGraphNode)graphNode;
                // Only the position is restored; every node gets the same 100 by 50 size.
                behaviourTreeGraphNode.DrawSize = new UnityEngine.Rect(x, y, 100f, 50f);

                graphEditor.SetNodeMeta(graphNode.Id, comment);
            }
        }
    }
}
