/*
 * Chooses the node event on which the analytics node sends, OnEnter by default.
 */
using BehaviourTreeInternal;

public partial class TutorialAnalyticsNode
{
    public AnalyticsNodeEvent sendOnEvent = AnalyticsNodeEvent.OnEnter;
}
