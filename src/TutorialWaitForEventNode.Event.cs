public partial class TutorialWaitForEventNode
{
    /// <summary>
    /// The tutorial event the node waits for. It is NONE until set.
    /// </summary>
    public TutorialEvents eventTypeName = TutorialEvents.NONE;
}
