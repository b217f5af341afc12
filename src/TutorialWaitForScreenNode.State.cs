public partial class TutorialWaitForScreenNode
{
    /// <summary>
    /// The screen state the node waits for.
    /// </summary>
    public BlackcombScreen.State state;
}
