public interface IGraphTree
{
    object GetRootContext();

    void SetRoot(IGraphNode graphNode);

    object GetContext();

    void Reset();

    void OnNodeAdded(IGraphNode graphNode);

    void OnNodeDeleted(IGraphNode graphNode);

    void OnNodesConnected(IGraphNode parent, IGraphNode child);
}
