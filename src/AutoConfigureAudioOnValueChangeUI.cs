/*
 * Hooks a PlayAudioSource's TriggerAudio onto a UIProgressBar's onChange list, so the sound plays
 * when the bar's value changes. Start builds the delegate once. Start and OnEnable both add it,
 * either at once or after delayFrames frames, and OnDisable removes it. The Contains check keeps
 * repeated adds from registering it twice.
 */
using UnityEngine;

public class AutoConfigureAudioOnValueChangeUI : MonoBehaviour
{
    public PlayAudioSource audioToPlay;
    public UIProgressBar elementToConfigure;
    public int delayFrames;

    private EventDelegate audioEvent;     // called when this UI element changes value
    
    private void Start()
    {
        if ( elementToConfigure != null && audioToPlay != null )
        {
            audioEvent = new EventDelegate( audioToPlay.TriggerAudio );
        }
        // OnEnable runs before Start, while audioEvent is still null, so on first activation this
        // call is the one that registers the delegate.
        if ( delayFrames == 0 )
            AddEvent();
        else
            StartCoroutine( Coroutines.DelayFrames( delayFrames, AddEvent ) );
    }

    private void OnEnable()
    {
        if ( delayFrames == 0 )
            AddEvent();
        else
            StartCoroutine( Coroutines.DelayFrames( delayFrames, AddEvent ) );
    }

    private void OnDisable()
    {
        RemoveEvent();
    }

    private void AddEvent()
    {
        // Only add the event if it isn't already on the list.
        if ( audioEvent != null && !elementToConfigure.onChange.Contains( audioEvent ) )
            elementToConfigure.onChange.Add( audioEvent );
    }

    private void RemoveEvent()
    {
        if ( audioEvent != null && elementToConfigure != null && elementToConfigure.onChange.Contains( audioEvent ) )
            elementToConfigure.onChange.Remove( audioEvent );
    }
}
