public interface IGraphEditor
{
    void Reset();

    int AddNode(IGraphNode graphNode);

    GraphNodeConnection AddConnection(int parentId, int childId);

    IGraphNode GetGraphNodeById(int key);

    void SelectGraphNode(int graphNodeId);

    void SetRootNode();

    string GetNodeMeta(int graphNodeId);

    void SetNodeMeta(int graphNodeId, string meta);
}
