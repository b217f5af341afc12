/*
 * Saves and loads a behaviour-tree graph editor as XML through the attributed classes in
 * BTree.xml. Encode copies the editor into a GraphData whose Data list holds a single block with
 * the root id, nodes and connections; it also fills a parameter list and a Display block, then
 * hands the result to XMLWriter. Decode reads the whole stream as text, parses it with XMLReader
 * as GraphData and rebuilds the editor. It does nodes and root first, then blackboard parameters,
 * display meta and connections. Numeric ids are stored as strings and turned back into numbers
 * with int.Parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BTree.xml;
using GARLETOR;
using BTree;
using UnityEngine;
using online.common.services.photon;

//!! I/O TOOLS ONLY !! No Project Logic !!
public class BehaviourTreeCodecXml : BehaviourTreeGraphEditorCodec
{
    private readonly MappedParser _parser = new MappedParser();
    private readonly IGraphNodeConstructor _constructor = new GraphNodeConstructor<BehaviourTreeNode>();

    public BehaviourTreeCodecXml()
    {
        EnableBlackboard = true;
        EnableNodes = true;
        EnableConnections = true;
        EnableEditor = true;
        
        // DecodeResource resolves node type names through _constructor, so the types are compiled
        // here, before any load.
        this._constructor.CompileTypes();
    }

    public override void Encode(GraphEditor graphEditor, Stream stream)
    {
        GraphData resource;
        this.EncodeResource(graphEditor, out resource);

        XMLWriter writer = new XMLWriter();
        writer.Append(resource);

        writer.Write(stream);
    }

    public override void Decode(GraphEditor graphEditor, Stream stream)
    {
        System.Type type = typeof(GraphData);
        
        TextReader reader = new StreamReader(stream);
        // The whole stream is read into one string, because ParseXMLSynchronous takes text.
        string xmlString = reader.ReadToEnd();

        XMLReader xmlReader = new XMLReader();
        xmlReader.ParseXMLSynchronous(xmlString, new[] { type });

        IList<object> resource = xmlReader.GetResults();
        // The first result is taken as GraphData; an empty result list or a different type at
        // index 0 throws.
        GraphData resource0 = (GraphData)resource[0];
        DecodeResource(graphEditor, resource0);
    }

    public override string FileExtension
    {
        get { return AuthenticatePhotonClientResponse.StopAllConnections("⊝⊈⊉", 8933); }
    }

    /// <summary>
    /// Each section is filled only when its flag is set. Unlike the JSON codec, an enabled section
    /// gets an empty list rather than null when the editor has nothing to write.
    /// </summary>
    private void EncodeResource(GraphEditor graphEditor, out GraphData resource)
    {
        resource = new GraphData();

        // write parameters into the resource
        if (EnableBlackboard)
        {
            resource.Parameters = new List<BlackboardEntryDataResource>();

            BehaviourTree behaviourTree = (BehaviourTree)graphEditor.Graph.GetContext();
            Blackboard blackboard = behaviourTree.Blackboard;
            foreach (KeyValuePair<int, BlackboardEntry> kvp in blackboard.Entries)
            {
                int key = kvp.Key;
                BlackboardEntry entry = kvp.Value;

                BlackboardEntryDataResource param = new BlackboardEntryDataResource();
                param.Key = blackboard.GetRegistrationName(key);
                param.TypeName = this._parser.GetKey(entry.ValueType);
                // Values are stored as ToString text; a null value stays null, and XmlSerializer
                // then leaves out the Value attribute.
                param.Value = entry.Value == null ? null : entry.Value.ToString();

                resource.Parameters.Add(param);
            }
        }

        // write nodes and connections into the resource
        if (this.EnableNodes || this.EnableConnections)
        {
            // A missing root id becomes a null RootId, which the reader checks with IsNullOrEmpty.
            GraphDataResource graphData = new GraphDataResource
            {
                RootId = !graphEditor.RootGraphNodeId.HasValue ? null : graphEditor.RootGraphNodeId.ToString()
            };

            resource.Data = new List<GraphDataResource>();
            resource.Data.Add(graphData);
        }

        // build nodes
        if (EnableNodes)
        {
            // Data[0] always exists here, because EnableNodes also meets the condition of the
            // block above that creates it; the same holds for EnableConnections below.
            GraphDataResource graphData = resource.Data[0];
            graphData.NodeList = new List<GraphNodeDataResource>();

            foreach (IGraphNode graphNode in graphEditor.GraphNodeList)
            {
                GraphNodeDataResource nodeData = new GraphNodeDataResource();
                nodeData.Id = graphNode.Id.ToString();
                nodeData.TypeName = graphNode.GetContextType().ToString();

                nodeData.FieldList = new List<BehaviourTreeNodeFieldResource>();

                BehaviourTreeNode behaviourTreeNode = (BehaviourTreeNode)graphNode.GetContext();
                ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(behaviourTreeNode.GetType());
                foreach (ReflectionCache.MemberEntry memberEntry in typeEntry.members)
                {
                    string name = memberEntry.name;

                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }

                    // Members marked BehaviourTreeHideInInspector are left out of the file, so
                    // after loading they keep the values the node's parameterless constructor
                    // gives them.
                    if (memberEntry.attributeTypes.Contains(typeof(BehaviourTreeHideInInspector)))
                    {
                        continue;
                    }

                    string value = ReflectionCacheTools.GetDisplayValue(memberEntry, behaviourTreeNode);

                    BehaviourTreeNodeFieldResource field = new BehaviourTreeNodeFieldResource();
                    field.Name = name;
                    field.Value = value;

                    nodeData.FieldList.Add(field);
                }

                graphData.NodeList.Add(nodeData);
            }
        }

        // build connections
        if (EnableConnections)
        {
            GraphDataResource graphData = resource.Data[0];
            graphData.ConnectionList = new List<GraphConnectionDataResource>();
            foreach (GraphNodeConnection connection in graphEditor.GraphNodeConnectionList)
            {
                GraphConnectionDataResource connectionData = new GraphConnectionDataResource();
                connectionData.ParentId = connection.ParentId.ToString();
                connectionData.ChildId = connection.ChildId.ToString();

                graphData.ConnectionList.Add(connectionData);
            }
        }

        // build meta information
        if (EnableEditor)
        {
            resource.Display = new GraphDisplayData();
            resource.Display.Comment = null;
            resource.Display.NodeList = new List<GraphNodeDisplayResource>();

            foreach (IGraphNode graphNode in graphEditor.GraphNodeList)
            {
                GraphNodeDisplayResource nodeInfo = new GraphNodeDisplayResource();
                nodeInfo.Id = graphNode.Id.ToString();
                nodeInfo.Comment = graphEditor.GetNodeMeta(graphNode.Id);

                BehaviourTreeGraphNode behaviourTreeGraphNode = (BehaviourTreeGraphNode)graphNode;
                // Only the top-left corner is kept; DecodeResource rebuilds a fixed 100 by 50
                // rectangle from it.
                nodeInfo.X = behaviourTreeGraphNode.DrawSize.xMin;
                nodeInfo.Y = behaviourTreeGraphNode.DrawSize.yMin;

                // cleaning nulls..
                if (string.IsNullOrEmpty(nodeInfo.Comment))
                {
                    nodeInfo.Comment = null;
                }

                resource.Display.NodeList.Add(nodeInfo);
            }
        }
    }

    /// <summary>
    /// Rebuilds the editor in this order: nodes and root, parameters, meta, connections. Meta and
    /// connections look nodes up by id, so they must follow the node pass.
    /// </summary>
    private void DecodeResource(GraphEditor graphEditor, GraphData resource)
    {
        var parser = new MappedParser();
        
        graphEditor.Reset();
        
        // hasData guards every Data[0] access below, so a file without a Data element loads no
        // nodes and no connections.
        bool hasData = resource.Data != null && resource.Data.Count > 0;
        bool hasNodes = hasData && resource.Data[0].NodeList != null;

        if (EnableNodes && hasNodes)
        {
            foreach (GraphNodeDataResource nodeData in resource.Data[0].NodeList)
            {
                // int.Parse throws on a null or non-numeric id, so every saved Id must be an
                // integer string.
                int nodeId = int.Parse(nodeData.Id);
                string nodeTypeName = nodeData.TypeName;

                System.Type nodeType = this._constructor.GetType(nodeTypeName);
                // An unknown type is logged and replaced by PlaceholderNode, and the node's type
                // name is changed to match.
                if (nodeType == null)
                {
                    GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 6684) + (nodeTypeName ?? string.Empty));
                    
                    nodeType = typeof(PlaceholderNode);
                    nodeTypeName = nodeType.FullName;
                }

                BehaviourTreeGraphNode graphNode = new BehaviourTreeGraphNode
                {
                    GraphEditor = graphEditor,
                    Id = nodeId,
                    Node = Activator.CreateInstance(nodeType) as BehaviourTreeNode,
                    NodeType = nodeType,
                    NodeTypeName = nodeTypeName
                };

                if (nodeData.FieldList != null)
                {
                    // insert values..
                    ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(graphNode.GetContextType());

                    IDictionary<string, ReflectionCache.MemberEntry> nameMembers = typeEntry.membersByName;

                    foreach (BehaviourTreeNodeFieldResource field in nodeData.FieldList)
                    {
                        bool hasFieldValue = (!string.IsNullOrEmpty(field.Value));
                        if (!hasFieldValue)
                        {
                            continue;
                        }

                        ReflectionCache.MemberEntry memberEntry;
                        // Fields with no matching member are skipped without a log, and empty
                        // values are skipped before that, so those members keep their defaults.
                        if (!nameMembers.TryGetValue(field.Name, out memberEntry))
                        {
                            continue;
                        }

                        System.Type memberType = memberEntry.type;

                        object typedValue;
                        parser.TryParse(memberType, field.Value, out typedValue);
                        
                        memberEntry.SetValue(graphNode.GetContext(), typedValue);
                    }
                }

                graphEditor.AddNode(graphNode);
            }

            GraphDataResource graphData = resource.Data[0];
            // The root is set only after every node is added, by selecting the node with that id
            // and calling SetRootNode.
            if (!string.IsNullOrEmpty(graphData.RootId))
            {
                graphEditor.SelectGraphNode(int.Parse(graphData.RootId));
                graphEditor.SetRootNode();
            }
        }

        // parameters
        bool hasParameters = (resource.Parameters != null);
        if (this.EnableBlackboard && hasParameters)
        {
            BehaviourTree behaviourTree = (BehaviourTree)graphEditor.Graph.GetContext();
            Blackboard blackboard = behaviourTree.Blackboard;

            foreach (BlackboardEntryDataResource param in resource.Parameters)
            {
                string typeName = param.TypeName;
                string value = param.Value;

                bool hasValue = !string.IsNullOrEmpty(value);

                // An unresolved type falls back to object so the key is still registered; for
                // example, a parameter with an empty Value is registered but gets no entry.
                System.Type type = ReflectionCache.Instance.GetType(Namespaces, typeName) ?? typeof(object);

                int knownKey = blackboard.RegisterKey(param.Key, type);

                // insert trick! (we do not want to acknowledge the entry twice)
                if (!hasValue)
                {
                    continue;
                }

                object typedValue;
                parser.TryParse(type, value, out typedValue);
                
                blackboard.InsertEntry(knownKey, typedValue);
            }
        }

        // meta
        bool hasMeta = (resource.Display != null);
        if (EnableEditor && hasMeta)
        {
            // Display.NodeList is used without a null check, and each Id must name a node added
            // above, because the looked-up node is cast and used directly.
            foreach (GraphNodeDisplayResource nodeInfo in resource.Display.NodeList)
            {
                int metaId = int.Parse(nodeInfo.Id);
                string comment = nodeInfo.Comment;
                float x = nodeInfo.X;
                float y = nodeInfo.Y;

                IGraphNode graphNode = graphEditor.GetGraphNodeById(metaId);

                // hard cast, since there are no other graph node types yet..
                BehaviourTreeGraphNode behaviourTreeGraphNode = (BehaviourTreeGraphNode)graphNode;
                // Only the position is restored; every node gets the same 100 by 50 size.
                behaviourTreeGraphNode.DrawSize = new Rect(x, y, 100f, 50f);

                graphEditor.SetNodeMeta(graphNode.Id, comment);
            }
        }

        // connections
        bool hasConnections = hasData && resource.Data[0].ConnectionList != null;
        if (EnableConnections && hasConnections)
        {
            // Parent and child ids are parsed from text and must match the ids of nodes added
            // above.
            foreach (GraphConnectionDataResource con in resource.Data[0].ConnectionList)
            {
                int parent = int.Parse(con.ParentId);
                int child = int.Parse(con.ChildId);

                graphEditor.AddConnection(parent, child);
            }
        }
    }
    
    /// <summary>
    /// Passed along with each stored parameter type name to ReflectionCache.Instance.GetType; the
    /// second entry is empty.
    /// </summary>
    static readonly string[] Namespaces = new string[] { "UnityEngine", string.Empty };
}
