/*
 * Moves the simulation between the Past, Present and Future periods, either through horizontal
 * swipes or drags or through direct calls. The enabled flag and both events are static, so all
 * instances share them. ResetStaticVariables replaces each event with an empty handler.
 * OnStartGame stores the available periods, enables shifting (which is announced through
 * TimeShiftEnabled), and then publishes the current period. Every change goes through
 * UpdateTimePeriod, which raises TimeShiftedEvent and sends a matching tutorial event. Swipe
 * shifts are refused during an active replay, while disabled or overridden, and beyond either end
 * of the period range.
 */
using Lornetro;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class TimeShifter : MonoBehaviour
{
    private List<SimTimePeriods> availablePeriods;
    [SerializeField]
    private float swipeDistance;
    public static bool isEnabled;

    public bool IsEnabledOverride { get; set; }
    public bool lockLeftSwipes { get; set; }
    public bool lockRightSwipes { get; set; }

    public static event Action<SimTimePeriods> TimeShiftedEvent;
    public static event Action<List<SimTimePeriods>, bool> TimeShiftEnabled;

    public static void ResetStaticVariables()
    {
        // Reset events
        TimeShiftedEvent = (SimTimePeriods a) => { };
        TimeShiftEnabled = (List<SimTimePeriods> a, bool b) => { };

        isEnabled = false;
    }

    /// <summary>
    /// Unity runs the constructor before it deserializes the component, so a serialized
    /// swipeDistance replaces this 150.
    /// </summary>
    public TimeShifter()
    {
        this.availablePeriods = new List<SimTimePeriods>();
        this.swipeDistance = 150f;
    }

    private void Awake()
    {
        this.IsEnabledOverride = true;
        // Clears the shared static flag, so creating a new instance disables shifting until Enable
        // succeeds.
        isEnabled = false;
        CurrentTimePeriod = SimTimePeriods.Present;
        AddListeners();
    }

    private void OnDestroy()
    {
        RemoveListeners();
    }

    public void OnStartGame(List<SimTimePeriods> timePeriods)
    {
        this.availablePeriods = timePeriods;
        Enable();
        UpdateTimePeriod();
    }

    public void DebugTimeShift()
    {
        // Fills in all three periods only when the count is not exactly three. It does not call
        // Enable.
        if (this.availablePeriods.Count != 3)
        {
            this.availablePeriods.Clear();
            this.availablePeriods.Add(SimTimePeriods.Past);
            this.availablePeriods.Add(SimTimePeriods.Present);
            this.availablePeriods.Add(SimTimePeriods.Future);
        }
    }

    public void Enable()
    {
        BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim>();

        if (blackUnitySim != null && blackUnitySim.IsReplayActive)
        {
            return;
        }

        // Returning when already enabled means TimeShiftEnabled fires once per enable.
        if (isEnabled || !IsEnabledOverride)
        {
            return;
        }

        // At least two periods are needed; with zero or one there is nothing to shift between.
        if (availablePeriods.Count <= 1)
        {
            return;
        }

        if (TimeShiftEnabled != null)
        {
            TimeShiftEnabled(availablePeriods, true);
        }
        isEnabled = true;
    }

    public void Disable()
    {
        // Unlike Enable, this has no guards and announces the disable even when shifting is
        // already off.
        if (TimeShiftEnabled != null)
        {
            TimeShiftEnabled(availablePeriods, false);
        }
        isEnabled = false;
    }

    private void AddListeners()
    {
        EasyTouch.On_SwipeEnd += SwipeOrDrag_End;
        EasyTouch.On_DragEnd += SwipeOrDrag_End;
    }

    private void RemoveListeners()
    {
        EasyTouch.On_SwipeEnd -= SwipeOrDrag_End;
        EasyTouch.On_DragEnd -= SwipeOrDrag_End;
    }

    private void SwipeOrDrag_End(Gesture gesture)
    {
        BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim>();

        if (blackUnitySim != null && blackUnitySim.IsReplayActive)
        {
            return;
        }

        //Dont shift on multi-touch...
        if (gesture.touchCount > 1)
            return;

        // If touch began on a UIButton, return.
        if (gesture.pickObject != null && gesture.pickObject.GetComponent<UIButton>() != null)
        {
            return;
        }

        // A rightward swipe longer than swipeDistance goes back in time, and a leftward one goes
        // forward. With the default 150, an x of 200 shifts backward, -200 shifts forward, and 100
        // does nothing.
        if (gesture.swipeVector.x > this.swipeDistance && !lockRightSwipes)
        {
            ShiftTimeBackward();
        }
        else if (gesture.swipeVector.x < -this.swipeDistance && !lockLeftSwipes)
        {
            ShiftTimeForward();
        }
    }

    public void ShiftTimeForward()
    {
        if (CurrentTimePeriod == SimTimePeriods.Future || !IsEnabledOverride || !isEnabled)
        {
            return;
        }

        // From Present, moving forward requires Future to be listed. Stepping from Past to Present
        // has no availability check.
        if (CurrentTimePeriod == SimTimePeriods.Present && !availablePeriods.Contains(SimTimePeriods.Future))
        {
            return;
        }

        // Moves to the next enum value; the guards above stop it at Future.
        CurrentTimePeriod++;
        UpdateTimePeriod();
    }

    public void ShiftTimeBackward()
    {
        if (CurrentTimePeriod == SimTimePeriods.Past || !IsEnabledOverride || !isEnabled)
        {
            return;
        }

        // Mirrors the forward case: leaving Present requires Past to be listed.
        if (CurrentTimePeriod == SimTimePeriods.Present && !availablePeriods.Contains(SimTimePeriods.Past))
        {
            return;
        }

        CurrentTimePeriod--;
        UpdateTimePeriod();
    }

    public void ShiftTimeTo(SimTimePeriods nPeriod)
    {
        // Only an unchanged period is ignored. The replay, enabled, override and availability
        // checks of the swipe paths do not apply here.
        if (CurrentTimePeriod == nPeriod)
        {
            return;
        }
        CurrentTimePeriod = nPeriod;
        UpdateTimePeriod();
    }

    private void UpdateTimePeriod()
    {
        // When TimeShiftedEvent is null, no tutorial event is sent either.
        if (TimeShiftedEvent != null)
        {
            TimeShiftedEvent(CurrentTimePeriod);

            if (CurrentTimePeriod == SimTimePeriods.Past)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("TSPast", string.Empty); // Time Shift - Time Travel - Go To Past
            }
            else if (CurrentTimePeriod == SimTimePeriods.Present)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("TSPresent", string.Empty); // Time Shift - Time Travel - Go To Present
            }
            else if (CurrentTimePeriod == SimTimePeriods.Future)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("TSFuture", string.Empty); // Time Shift - Time Travel - Go To Future
            }
        }
    }

    /// <summary>
    /// Any value other than Past or Present maps to Future.
    /// </summary>
    public static SetVisibleByTimePeriod.TimePeriod GetTimePeriod(SimTimePeriods simTimePeriod)
    {
        switch (simTimePeriod)
        {
            case SimTimePeriods.Past:
                return SetVisibleByTimePeriod.TimePeriod.Past;
            case SimTimePeriods.Present:
                return SetVisibleByTimePeriod.TimePeriod.Present;
            default: // Future
                return SetVisibleByTimePeriod.TimePeriod.Future;
        }
    }
}
