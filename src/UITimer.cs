/*
 * Shows on the label the time left until TargetTime, or the time passed since it. Setting
 * TargetTime decides the direction once, by comparing the target with the current time. The
 * current time is the projected server time when there is one, otherwise the device's UTC clock.
 * Each frame, Update works out the difference and picks a format by its size. A countdown stops at
 * zero and raises OnTimeUp once; a count-up never stops.
 */
using System;
using UnityEngine;
using TalviNia;

/// <summary>
/// UI Timer that shows the time to (or since) a target time on its label
/// </summary>
[RequireComponent(typeof(UILabel))]
public class UITimer : MonoBehaviour {

    [SerializeField]
    private UILabel _label;

    [SerializeField]
    private bool hideLabelOnTimeUp;

    private DateTime? _targetTime = null;
    private bool _isTimeUp = false;
    private bool _isCountDown = false;

    public string longFormatString = @"{0}d {1}h {2}m {3}s";
    public string shortFormatString = @"{1}h {2}m {3}s";
    public string shortestFormatString = @"{2}m {3}s";

    public event Action OnTimeUp;

    public DateTime? TargetTime {
        get {
            return _targetTime;
        }
        set {
            // A target at or after the current time makes a countdown. A target already in the
            // past makes the timer count up from it.
            _isCountDown = GetCurrentTimeUtc().CompareTo( value ) <= 0;
            _targetTime = value;
            _isTimeUp = false;
            // This re-shows a label that hideLabelOnTimeUp hid when the previous countdown ended.
            Label.gameObject.SetActive( true );
        }
    }

    private UILabel Label {
        get {
            if( _label == null ) {
                _label = GetComponent<UILabel>();
            }
            return _label;
        }
    }

    private DateTime GetCurrentTimeUtc() {
        var serverTime = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime;
        return serverTime != null ? serverTime.Value : DateTime.UtcNow;
    }

    void Update() {
        if( _isTimeUp || !TargetTime.HasValue ) {
            return;
        }

        DateTime currentTime = GetCurrentTimeUtc();
        TimeSpan delta;

        if( _isCountDown ) {
            delta = TargetTime.Value - currentTime;
            if( delta.TotalSeconds < 0.0 ) {
                // The last frame shows zero. _isTimeUp then stops Update, so OnTimeUp fires only
                // once until TargetTime is set again.
                delta = TimeSpan.Zero;
                _isTimeUp = true;
                if( hideLabelOnTimeUp ) {
                    Label.gameObject.SetActive( false );
                }

                if( null != OnTimeUp ) {
                    OnTimeUp();
                }
            }
        } else {
            delta = currentTime - TargetTime.Value;
        }

        // The format strings are passed through LocManager as keys, and their {0} to {3} slots
        // take days, hours, minutes and seconds. For example, 0 days and 1h 5m 3s is not a whole
        // day, so the short format gets 0, 1, 5 and 3. Milliseconds are dropped.
        var format = string.Empty;
        if( delta.Days > 0 ) {
            format = LocManager.Instance.GetLocString( this.longFormatString );
        } else if( delta.Hours > 0 ) {
            format = LocManager.Instance.GetLocString( this.shortFormatString );
        } else {
            format = LocManager.Instance.GetLocString( this.shortestFormatString );
        }

        Label.text = string.Format( format, delta.Days, delta.Hours, delta.Minutes, delta.Seconds );
    }
}
