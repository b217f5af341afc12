/*
 * Plain data classes that XmlSerializer maps onto a Graph document. GraphData is the root: it
 * holds blackboard parameters, a list of data blocks with nodes and parent/child connections, and
 * a display block with per-node comments and positions. Nodes, connections and display entries
 * refer to each other through string ids. Node member values are stored as name/value string
 * pairs, so every typed value becomes text when written and is parsed back when read.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using BTree;
using UnityEngine;

namespace BTree.xml
{
    public class GraphNodeDataResource
    {
        [XmlAttribute("Id")]
        public string Id;

        [XmlAttribute("Type")]
        public string TypeName;

        /// <summary>
        /// Each member is written as a repeated Field element directly under its Node, with no
        /// wrapping list element.
        /// </summary>
        [XmlElement("Field")]
        public List<BehaviourTreeNodeFieldResource> FieldList;
    }

    public class GraphNodeDisplayResource
    {
        [XmlAttribute("Id")]
        public string Id;

        [XmlAttribute("Comment")]
        public string Comment;

        [XmlAttribute("X")]
        public float X;

        [XmlAttribute("Y")]
        public float Y;
    }

    public class GraphConnectionDataResource
    {
        [XmlAttribute("ParentId")]
        public string ParentId;

        [XmlAttribute("Handle")]
        public int Handle;

        [XmlAttribute("ChildId")]
        public string ChildId;
    }

    public class GraphDataResource
    {
        /// <summary>
        /// Id of the root node as text; the XML codec leaves it null when the editor has no root.
        /// </summary>
        [XmlAttribute("RootId")]
        public string RootId;

        [XmlElement("Node", typeof(GraphNodeDataResource))]
        public List<GraphNodeDataResource> NodeList;

        [XmlElement("Connection", typeof(GraphConnectionDataResource))]
        public List<GraphConnectionDataResource> ConnectionList;
    }

    public class GraphDisplayData
    {
        [XmlAttribute("Comment")]
        public string Comment;

        [XmlElement("Node", typeof(GraphNodeDisplayResource))]
        public List<GraphNodeDisplayResource> NodeList;
    }

    [XmlRoot("Graph")]
    public class GraphData
    {
        [XmlElement("Parameters", typeof(BlackboardEntryDataResource))]
        public List<BlackboardEntryDataResource> Parameters;

        /// <summary>
        /// Written as repeated Data elements; the XML codec writes and reads only the first one.
        /// </summary>
        [XmlElement("Data", typeof(GraphDataResource))]
        public List<GraphDataResource> Data;

        [XmlElement("Display")]
        public GraphDisplayData Display;
    }

    public class BlackboardEntryDataResource
    {
        [XmlAttribute("Key")]
        public string Key;

        [XmlAttribute("TypeName")]
        public string TypeName;

        [XmlAttribute("Value")]
        public string Value;
    }

    public class BehaviourTreeNodeFieldResource
    {
        [XmlAttribute("Name")]
        public string Name;

        [XmlAttribute("Value")]
        public string Value;
    }
}
