namespace BehaviourTreeInternal
{
    /// <summary>
    /// Shared base of trees and nodes: gives both the STATUS a tick returns.
    /// </summary>
    public abstract class BehaviourTreeElement
    {
        public enum STATUS
        {
            STATE_COMPLETE,
            STATE_RUNNING,
            STATE_FAILED
        }
    }
}
