/*
 * One tutorial driven by a behaviour tree. Static data comes from SetData, Init builds a trigger
 * from it, and Begin loads the tree and marks the tutorial active. TickBehaviour then runs the
 * tree until OnComplete clears the state flags. Three string keys are registered on the tree's
 * blackboard, and the two push methods write into them only while a tree is mounted. SetData must
 * come before Init and Begin, since both read Data.
 */
using System;
using UnityEngine;
using BTree;
using online.common.services.photon;

public partial class Tutorial : BehaviourOperator
{
    ////////////////////////////////////////////////////////////////
    //////////////// Private Members ////////////////////////
    ////////////////////////////////////////////////////////////////

    private readonly BlackboardKey keyHandleEventName = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.1DDF695900772FB551BAF2B721B23315.283", 5568));
    private readonly BlackboardKey keyHandleAppState = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.EB7CE3EF60CF8369BDB57E75897BD2B1.461", 9715));
    private readonly BlackboardKey keyHandleEventParameter = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.BE55FD7B9500A3A0ED034D19F1EA89AD.437", 7340));
    ////////////////////////////////////////////////////////////////
    //////////////// Public Members ////////////////////////
    ////////////////////////////////////////////////////////////////

    public bool IsTreeLoaded { get; protected set; }
    public bool IsActive { get; private set; } // determine if tutorial needs to be started immediatly
    public bool IsQueued { get; set; } // we need to start trigger but wait for more computing resource
    public bool IsCompleted { get; set; } // if true, this tutorial should no longer be valid
    public bool Succeeded { get; private set; }

    public ITutorialData Data { get; private set; }
    public TutorialTrigger Trigger { get; protected set; }


    public void SetData(ITutorialData tutorialStaticData)
    {
        Data = tutorialStaticData;
    }
    public virtual void Init()
    {
        InitTrigger(new TutorialTrigger());
    }
    /// <summary>
    /// Data must already be set, because the trigger name is copied from it.
    /// </summary>
    protected virtual void InitTrigger(TutorialTrigger trigger)
    {
        Trigger = trigger;
        Trigger.triggerName = Data.TriggerName;
    }


    /// <summary>
    /// An exception while loading is logged with the tutorial and behaviour names and returns
    /// false, leaving IsActive and IsQueued unchanged.
    /// </summary>
    public bool Begin()
    {
        try
        {
            LoadBehaviourTree();
        }
        catch (Exception exc)
        {
            GARLETORDebug.LogError(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("k.BD2942E7B4902550577B3A7E1375E6A8.430", 5774), Data.Name, Data.BehaviourName, exc.Message));
            return false;
        }

        IsActive = true;
        IsQueued = false;

        return true;
    }
    /// <summary>
    /// Does nothing here, so Begin succeeds without a tree unless a subclass loads one.
    /// </summary>
    protected virtual void LoadBehaviourTree()
    {

    }
    /// <summary>
    /// Registers the three keys as strings so the push methods and wait nodes can use them.
    /// </summary>
    protected void SetBehaviourTree(BehaviourTree behaviourTree)
    {
        BehaviourTree = behaviourTree;

        BehaviourTree.Blackboard.RegisterKey(keyHandleEventName, typeof(string));
        BehaviourTree.Blackboard.RegisterKey(keyHandleEventParameter, typeof(string));
        BehaviourTree.Blackboard.RegisterKey(keyHandleAppState, typeof(string));
    }

    /// <summary>
    /// Returns false when no tree is loaded, true when there is no tree or it is unmounted, and
    /// otherwise the result of Tick.
    /// </summary>
    public bool TickBehaviour()
    {
        if (IsTreeLoaded == false)
        {
            return false;
        }
        if (BehaviourTree != null && IsMounted)
        {
            return Tick();
        }
        return true;
    }

    /// <summary>
    /// A reset request on a mounted tree returns without changes; every other call ends the
    /// tutorial as unsuccessful.
    /// </summary>
    public void Stop(bool reset)
    {
        if (BehaviourTree != null && IsMounted && reset)
        {
            return;
        }
        OnComplete(false);
    }

    protected override void OnComplete(bool success)
    {
        IsMounted = false;
        IsActive = false;
        IsQueued = false;
        Succeeded = success;
    }

    /// <summary>
    /// A null parameter is allowed and overwrites any earlier parameter.
    /// </summary>
    public void PushEventToBlackboard(string eventName, string parameter = null)
    {
        if (BehaviourTree != null &&
            IsMounted &&
            string.IsNullOrEmpty(eventName) == false)
        {
            BehaviourTree.SetBlackboardEntry(keyHandleEventName, eventName);
            BehaviourTree.SetBlackboardEntry(keyHandleEventParameter, parameter);
        }
    }
    public void PushAppStateToBlackboard(string appState)
    {
        if (BehaviourTree != null &&
            IsMounted &&
            string.IsNullOrEmpty(appState) == false)
        {
            BehaviourTree.SetBlackboardEntry(keyHandleAppState, appState);
        }
    }
}
