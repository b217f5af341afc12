/*
 * Asks the AudioManager singleton to play an AudioSource and/or a multi-source object at this
 * transform, either at once or after delay seconds. With playOnEnable, Start and every later
 * enable trigger playback, and initialized suppresses the OnEnable call that comes before the
 * first Start. Without playOnEnable, outside callers may use TriggerAudio before Start only when
 * allowTriggeringBeforeInitialization is set.
 */
using UnityEngine;
using System.Collections;

public class PlayAudioSource : MonoBehaviour
{
    public AudioSource audioSource;
    public GameObject multiAudioSource;
    public float delay;
    public bool playOnEnable = true;
    public bool allowTriggeringBeforeInitialization = true;

    private bool initialized;       // is true after the Start method is run.

    private void Start()
    {
        initialized = true;

        if (playOnEnable)
            TriggerAudio();
    }

    private void OnEnable()
    {
        if ( playOnEnable )
            TriggerAudio();
    }

    public void TriggerAudio()
    {
        if (initialized || (!playOnEnable && allowTriggeringBeforeInitialization))
        {
            if (delay > 0)
                StartCoroutine(WaitForDelay());
            else
                PlayAudio();
        }
    }

    private IEnumerator WaitForDelay()
    {
        yield return new WaitForSeconds( delay );
        PlayAudio();
    }

    private void PlayAudio()
    {
        // The check happens when the sound plays, possibly after the delay; with no AudioManager
        // nothing plays.
        if (Singleton<AudioManager>.Exists)
        {
            if (audioSource != null)
                Singleton<AudioManager>.Instance.PlaySound( audioSource, this.transform );

            if (multiAudioSource != null)
                Singleton<AudioManager>.Instance.PlaySound( multiAudioSource, this.transform );
        }
    }
}
