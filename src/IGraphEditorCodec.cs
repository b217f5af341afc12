/*
 * An empty interface: implementing it adds no members to satisfy.
 */
using System.IO;

public interface IGraphEditorCodec
{
}
