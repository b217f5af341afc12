public partial class TutorialGameObjectActionNode
{
    public enum State
    {
        Searching,
        WaitingForClick,
        Click
    }

    /// <summary>
    /// The node's private step, which starts at Searching.
    /// </summary>
    State state = State.Searching;
}
