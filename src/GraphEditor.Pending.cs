public partial class GraphEditor
{
    /// <summary>
    /// What the editor is in the middle of, if anything.
    /// </summary>
    public enum Pending
    {
        Nothing,
        AddingConnection,
        InsertConnection
    }

    /// <summary>
    /// Set only inside GraphEditor.
    /// </summary>
    public Pending PendingState { get; private set; }
}
