using System.IO;

public interface IGraphEditorCodec
{
    string FileExtension { get; }

    void Encode(GraphEditor graphEditor, Stream stream);

    void Decode(GraphEditor graphEditor, Stream stream);
}
