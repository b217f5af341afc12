/*
 * A graph node: an id, a context object with its Type, and children reached by index.
 */
using System;

public interface IGraphNode
{
    int Id { get; }

    object GetContext();

    Type GetContextType();

    int GetChildLimit();

    int GetChildNumber();

    IGraphNode GetChildGraphNode(int index);

    void AddChild(IGraphNode graphNode);

    IGraphNode DeleteChild(int index);
}
