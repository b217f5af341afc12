/*
 * Extends the base animation-state trigger so that entering the watched state, after playDelay,
 * plays the particles (unless audio only), plays a sound through AudioManager and toggles a
 * geometry object. Entries in additionalDelays fire the same actions again at later times during
 * the same stay in the state. Leaving the state resets the timer and counters so the next entry
 * starts over. Start puts the geometry in its starting state and, once loading has finished, asks
 * DeviceQualityManager to optimize this object's particles.
 */
using System;
using TalviNia;
using Lornetro;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(ParticleSystem))]
public class PlayParticlesWithAudio : PlayParticlesFromAnimationState
{
    [SerializeField] private float[] additionalDelays;
    [NonSerialized] private int additionalDelaysFired = 0;
    [SerializeField] private bool playAudioOnly;
    [SerializeField]
    private GameObject audioSourceObject;
    [FormerlySerializedAs("disableGeometry")] [SerializeField]
    private GameObject toggleGeometry;
    [SerializeField]
    private bool toggleEnable;
    [SerializeField]
    private bool startUnToggled = true;

    private void Start()
    {
        SetInitialGeoState();
        if (GameLoader.isComplete)
        {
            DeviceQualityManager.Instance.OptimizeParticles(gameObject, true);
        }
    }

    public void SetInitialGeoState()
    {
        // Starts the geometry in the opposite state to the one the trigger will set, so firing
        // makes a visible change.
        if (toggleGeometry!=null && startUnToggled)
        {
            if (toggleEnable)
                toggleGeometry.SetActive(false);
            else
                toggleGeometry.SetActive(true);
        }
    }

    private void ToggleGeometryState()
    {
        if (toggleGeometry!=null)
        {
            toggleGeometry.SetActive(toggleEnable);
        }
    }

    override public void Update()
    {
        bool newFiring = GetNewState();
        if(newFiring == true)
        {
            timeInState+= Time.deltaTime;
            if (timeInState>playDelay && fired==false)
            {
                UpdateSpecifics();
                fired = true;
            }
            else if (additionalDelays != null && additionalDelays.Length > additionalDelaysFired && timeInState > additionalDelays[additionalDelaysFired])
            {
                // Additional delays are compared against the full time in the state, not offset
                // from playDelay, and only on frames after the first trigger. They are read in
                // array order, one per frame. With playDelay 0.5 and delays {1, 2}, actions fire
                // at about 0.5, 1 and 2 s.
                UpdateSpecifics();
                ++additionalDelaysFired;
            }
        }
        else
        {
            timeInState = 0.0f; //reset firing time
            fired = false;
            additionalDelaysFired = 0;
        }      
    }

    private void UpdateSpecifics()
    {
        if(!playAudioOnly)
            particles.Play(true);
     
        // Sound plays only when a source object is set and an AudioManager exists.
        if(audioSourceObject != null && AudioManager.Exists)
        {
            AudioManager.Instance.PlaySound(audioSourceObject, transform);
        }

        ToggleGeometryState();
    }
}
