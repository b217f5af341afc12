/*
 * Analytics event kinds for a node: entering it, its completion and its failure.
 */
namespace BehaviourTreeInternal
{
    public enum AnalyticsNodeEvent
    {
        OnEnter,
        OnComplete,
        OnFail
    }
}
