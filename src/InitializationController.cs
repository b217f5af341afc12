/*
 * Lets subclasses signal that setup has finished and lets others run code at that point. A
 * callback added before InitializationComplete is queued on the event. A callback added afterwards
 * runs at once. Queued callbacks stay attached, so a second InitializationComplete runs them
 * again.
 */
using UnityEngine;
using System;

public class InitializationController : MonoBehaviour
{
    private bool _complete = false;
    private event System.Action _onComplete;
    public bool Complete
    {
        get
        {
            return _complete;
        }
    }

    protected void InitializationComplete()
    {
        _complete = true;
        if (_onComplete != null)
        {
            _onComplete();
        }
    }

    public void CallOnComplete(System.Action callback)
    {
        if (Complete)
        {
            callback();
        }
        else
        {
            _onComplete += callback;
        }
    }
}
