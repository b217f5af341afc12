/*
 * OnClick plays audioSourceObject through the AudioManager at this transform, and does nothing
 * when either is missing.
 */
using UnityEngine;

public class PlaySoundOnClick :  MonoBehaviour
{
    [SerializeField] private GameObject audioSourceObject;

    public void OnClick()
    {
        if ( audioSourceObject != null && Singleton<AudioManager>.Exists )
			Singleton<AudioManager>.Instance.PlaySound( audioSourceObject, this.transform );
    }
}
