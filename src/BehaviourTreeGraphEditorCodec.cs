/*
 * Base for codecs that write a GraphEditor to a stream and read it back; four flags choose whether
 * the blackboard, nodes, connections and editor layout are included.
 */
using System.IO;

public abstract class BehaviourTreeGraphEditorCodec : IGraphEditorCodec
{
    public abstract string FileExtension { get; }

    public abstract void Encode(GraphEditor graphEditor, Stream stream);

    public abstract void Decode(GraphEditor graphEditor, Stream stream);
    
    public bool EnableBlackboard { get; set; }

    public bool EnableNodes { get; set; }

    public bool EnableConnections { get; set; }

    public bool EnableEditor { get; set; }
}
