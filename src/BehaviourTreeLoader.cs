using System;
using System.IO;
using System.Text;
using BTree;

/// <summary>
/// Loads behaviour trees by path for a BehaviourTreeCollection; the tree files are the graph editor's (XML or JSON).
/// </summary>
public abstract class BehaviourTreeLoader
{
    static BehaviourTreeCodecXml s_XmlCodec;
    static BehaviourTreeCodecJson s_JsonCodec;

    /// <summary>
    /// Loads the tree at the path and hands it to onLoaded, or null when it can't be had.
    /// </summary>
    public abstract void LoadTree(string path, Action<BehaviourTree> onLoaded);

    public static BehaviourTree Decode(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        BehaviourTreeGraphEditorCodec codec;
        if (text.TrimStart().StartsWith("<", StringComparison.Ordinal))
        {
            codec = s_XmlCodec ?? (s_XmlCodec = new BehaviourTreeCodecXml());
        }
        else
        {
            codec = s_JsonCodec ?? (s_JsonCodec = new BehaviourTreeCodecJson());
        }

        GraphEditor graphEditor = new GraphEditor();
        BehaviourTreeGraph graph = new BehaviourTreeGraph();
        graphEditor.Graph = graph;

        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
        {
            codec.Decode(graphEditor, stream);
        }
        return graph.BehaviourTree;
    }
}
