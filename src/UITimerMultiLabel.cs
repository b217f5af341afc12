/*
 * Shows either a countdown to TargetTime or the time elapsed since it on every label in the array,
 * using projected server time when it is available. Assigning TargetTime picks the direction: a
 * past value counts up and a future one counts down. Each frame, Update chooses one of three
 * format strings by the size of the span, localizes it and writes days, hours, minutes and seconds
 * into each label. A countdown that passes zero fires OnTimeUp once and stops updating until a new
 * target is set.
 */
using System;
using UnityEngine;
using TalviNia;

/// <summary>
/// UI Timer that updates multiple labels
/// </summary>
public class UITimerMultiLabel : MonoBehaviour {

    [SerializeField]
    private UILabel[] _labels;

    [SerializeField]
    private bool hideLabelsOnTimeUp;

    private DateTime? _targetTime = null;
    private bool _isTimeUp = false;

    public bool _isCountDown = false;

    public string longFormatString = @"{0}d {1}h {2}m {3}s";
    public string shortFormatString = @"{1}h {2}m {3}s";
    public string shortestFormatString = @"{2}m {3}s";

    public event Action OnTimeUp;

    public DateTime? TargetTime {
        get {
            return _targetTime;
        }
        set {
            // A value equal to the current time counts down and ends as soon as the current time
            // passes it.
            if( GetCurrentTimeUtc().CompareTo( value ) > 0 ) {
                _isCountDown = false;
            } else {
                _isCountDown = true;
            }
            _targetTime = value;
            // Clearing the time-up flag lets Update run again after an earlier countdown has
            // ended.
            _isTimeUp = false;
            ShowLabels( true );
        }
    }


    private DateTime GetCurrentTimeUtc() {
        var serverTime = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime;
        return serverTime != null ? serverTime.Value : DateTime.UtcNow;
    }

    void Update() {
        // This early return also stops OnTimeUp from firing more than once for the same target.
        if( _isTimeUp || !TargetTime.HasValue ) {
            return;
        }

        DateTime currentTime = GetCurrentTimeUtc();
        TimeSpan delta; 

        //if it's a count down, than we know to update it and let it reach 0
        if( _isCountDown ) {
            delta = TargetTime.Value - currentTime;
            if( delta.TotalSeconds < 0.0 ) {
                _isTimeUp = true;
                if( hideLabelsOnTimeUp ) {
                    ShowLabels( false );
                }

                if( null != OnTimeUp ) {
                    OnTimeUp();
                }
            }
        } else {
            delta = currentTime - TargetTime.Value;
        }

        //format output after count down, so it can reach 0 
        var format = string.Empty;
        // The format is chosen by the largest non-zero unit: 1 day 2 hours uses the long format, 0
        // days 3 hours uses the short one, and anything under an hour uses the shortest. All four
        // values are always passed, and each format uses only some of them.
        if( delta.Days > 0 ) {
            format = LocManager.Instance.GetLocString( this.longFormatString );
        } else if( delta.Hours > 0 ) {
            format = LocManager.Instance.GetLocString( this.shortFormatString );
        } else {
            format = LocManager.Instance.GetLocString( this.shortestFormatString );
        }

        for( int i = 0; i < _labels.Length; i++ ) {
            UILabel _label = _labels[i];
            if( _label != null ) {
                _label.text = string.Format( format, delta.Days, delta.Hours, delta.Minutes, delta.Seconds );
            }
        }
    }

    public void ShowLabels( bool show = true ) {
        for( int i = 0; i < _labels.Length; i++ ) {
            _labels[i].gameObject.SetActive( show );
        }
    }
}
