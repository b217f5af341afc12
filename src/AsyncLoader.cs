using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued loading steps (coroutines) one after another in priority order, lowest first; steps of equal
/// priority run in the order they were queued. Once the queue is empty the completion callbacks run, then
/// OnInitComplete; a step that throws stops the loading with OnInitError.
/// </summary>
public abstract class AsyncLoader : MonoBehaviour
{
    const int ERROR_STEP_FAILED = -1;

    static int s_StepsRun;

    struct Step
    {
        public IEnumerator routine;
        public int priority;
        public int order;
    }

    readonly List<Step> _queue = new List<Step>();
    readonly List<Action> _onComplete = new List<Action>();
    int _enqueued;
    bool _running;

    // Whether a loader has run all of its steps.
    public static bool Complete { get; private set; }

    public static void ResetStaticVariables()
    {
        s_StepsRun = 0;
        Complete = false;
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnInitComplete()
    {
    }

    protected virtual void OnInitError(int reasonCode, string reasonDebug)
    {
    }

    public void CallOnComplete(Action callback)
    {
        if (callback != null)
        {
            _onComplete.Add(callback);
        }
    }

    public void Enqueue(IEnumerator routine, int priority)
    {
        if (routine == null)
        {
            return;
        }

        Step step = new Step();
        step.routine = routine;
        step.priority = priority;
        step.order = _enqueued++;
        _queue.Add(step);

        if (!_running)
        {
            _running = true;
            StartCoroutine(RunQueue());
        }
    }

    Step Dequeue()
    {
        int best = 0;
        for (int i = 1; i < _queue.Count; i++)
        {
            if (_queue[i].priority < _queue[best].priority ||
                (_queue[i].priority == _queue[best].priority && _queue[i].order < _queue[best].order))
            {
                best = i;
            }
        }
        Step step = _queue[best];
        _queue.RemoveAt(best);
        return step;
    }

    IEnumerator RunQueue()
    {
        // Let the caller queue all of its steps before the first one runs.
        yield return null;

        while (_queue.Count > 0)
        {
            Step step = Dequeue();
            ++s_StepsRun;

            while (true)
            {
                object current;
                try
                {
                    if (!step.routine.MoveNext())
                    {
                        break;
                    }
                    current = step.routine.Current;
                }
                catch (Exception e)
                {
                    _running = false;
                    _queue.Clear();
                    GARLETORDebug.LogError("Loading step " + s_StepsRun + " (priority " + step.priority + ") failed: " + e);
                    OnInitError(ERROR_STEP_FAILED, e.Message);
                    yield break;
                }
                yield return current;
            }
        }

        _running = false;
        Complete = true;

        List<Action> callbacks = new List<Action>(_onComplete);
        _onComplete.Clear();
        foreach (Action callback in callbacks)
        {
            callback();
        }
        OnInitComplete();
    }
}
