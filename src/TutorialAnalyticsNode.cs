/*
 * Tutorial node that posts a tutorial event carrying analyticsId on the event bus, at most once
 * per node instance. Tick sends and completes. The protected hooks send only when sendOnEvent
 * names their stage, and every path shares the analyticsHasSent guard.
 */
using System;
using BehaviourTreeInternal;
using BTree;
using Lornetro.Events;


public partial class TutorialAnalyticsNode : BehaviourTreeNode
{
    public string analyticsId;
    /// <summary>
    /// Set after the first attempt even when analyticsId is empty, so an empty id also blocks any
    /// later send from this instance.
    /// </summary>
    private bool analyticsHasSent = false;

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        SendAnalyticsEvent();

        return STATUS.STATE_COMPLETE;
    }

    protected void SendAnalyticsEvent(string payload = null)
    {
        if (analyticsHasSent)
            return;

        if (!String.IsNullOrEmpty(analyticsId))
        {
            Singleton<EventBus>.Instance.Send(new OnTutorialEvent(analyticsId));
        }

        analyticsHasSent = true;
    }

    /// <summary>
    /// Enter, complete and fail hooks each compare sendOnEvent with their own stage, so at most one
    /// of them can ever trigger the send.
    /// </summary>
    protected void AnalyticsOnEnterNode(string payload = null)
    {
        if (sendOnEvent == AnalyticsNodeEvent.OnEnter)
            SendAnalyticsEvent(payload);
    }

    protected void AnalyticsOnCompleteNode(string payload = null)
    {
        if (sendOnEvent == AnalyticsNodeEvent.OnComplete)
            SendAnalyticsEvent(payload);
    }

    protected void AnalyticsOnFailNode(string payload = null)
    {
        if (sendOnEvent == AnalyticsNodeEvent.OnFail)
            SendAnalyticsEvent(payload);
    }
}
