/// <summary>
/// Tree of IGraphNodes with a settable root, a context and add/delete callbacks.
/// </summary>
public interface IGraphTree
{
    void SetRoot(IGraphNode graphNode);

    object GetContext();

    void Reset();

    void OnNodeAdded(IGraphNode graphNode);

    void OnNodeDeleted(IGraphNode graphNode);
}
