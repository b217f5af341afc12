/*
 * Plays a sound once a press has lasted longer than GlobalVars.TapHoldDisplayTime, which is read
 * as hundredths of a second.
 */
using UnityEngine;
using Lornetro;

public class PlaySoundOnPress : MonoBehaviour
{
    [SerializeField] private GameObject onPressAudioSource;

    public bool clickBlockedOverride
    {
        get;
        set;
    }

    bool isBeingPressed;
    float pressTime;

    public void OnPress( bool press )
    {
        // Release events are ignored, so once a press starts the sound still plays after the
        // threshold even if the finger has lifted.
        if ( press && !clickBlockedOverride )
        {
            pressTime = Time.time;
            isBeingPressed = true;
        }
    }

    void Update()
    {
        if ( isBeingPressed )
        {
            float delta = Time.time - pressTime;
            // e.g. a value of 50 gives a 0.5 s threshold.
            float tapHoldDisplayTimeAsSeconds = GlobalVars.TapHoldDisplayTime / 100f;
            if ( delta > tapHoldDisplayTimeAsSeconds )
            {
                if ( onPressAudioSource != null )
                    Singleton<AudioManager>.Instance.PlaySound( onPressAudioSource, this.transform );
                isBeingPressed = false;
            }
        }
    }
}
