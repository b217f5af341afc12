/*
 * Counts down to endTime against the server's projected time, falling back to local UTC when that
 * is absent. It redraws the label on each start and on each frame through Update. When no time is
 * left it shows zero, stops the timer and then calls the stored callback once.
 */
using System;
using TalviNia;
using UnityEngine;

// Class: TimerView
//
// A label counting down to a time (or for a span of time) and calling back
// when the time is up.
//
public class TimerView : MonoBehaviour
{
    public UILabel label;

    /// <summary>
    /// Format arguments are {0} days, {1} hours, {2} minutes and {3} seconds. Each string is first
    /// passed through GetLocString.
    /// </summary>
    public string longFormatString = @"{0}d {1}h {2}m {3}s";
    public string shortFormatString = @"{1}h {2}m {3}s";
    public string shortestFormatString = @"{2}m {3}s";

    private DateTime? endTime;
    private Action onTimeUp;

    private DateTime GetCurrentTimeUtc()
    {
        var serverTime = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime;
        return serverTime != null ? serverTime.Value : DateTime.UtcNow;
    }

    public void StartTimer(DateTime endTime, Action onTimeUp = null)
    {
        this.endTime = endTime;
        this.onTimeUp = onTimeUp;
        UpdateLabel();
    }

    public void StartTimer(TimeSpan remainingTime, Action onTimeUp = null)
    {
        StartTimer(GetCurrentTimeUtc() + remainingTime, onTimeUp);
    }

    public void StopTimer()
    {
        endTime = null;
        onTimeUp = null;
    }

    private void Update()
    {
        UpdateLabel();
    }

    private void UpdateLabel()
    {
        if (!endTime.HasValue)
        {
            return;
        }

        TimeSpan delta = endTime.Value - GetCurrentTimeUtc();
        bool timeUp = delta.TotalSeconds <= 0.0;
        if (timeUp)
        {
            delta = TimeSpan.Zero;
        }

        if (label != null)
        {
            string format;
            // The largest nonzero unit picks the format. Example: 1 day 2 hours uses the long
            // format, 3 hours uses the short one, and 59 minutes uses the shortest.
            if (delta.Days > 0)
                format = LocManager.Instance.GetLocString(longFormatString);
            else if (delta.Hours > 0)
                format = LocManager.Instance.GetLocString(shortFormatString);
            else
                format = LocManager.Instance.GetLocString(shortestFormatString);
            label.text = string.Format(format, delta.Days, delta.Hours, delta.Minutes, delta.Seconds);
        }

        if (timeUp)
        {
            // The callback is read before StopTimer clears it, so the callback can start a new
            // timer without that timer being stopped straight away.
            Action callback = onTimeUp;
            StopTimer();
            if (callback != null)
            {
                callback();
            }
        }
    }
}
