/*
 * Component carrying one inspector-set flag, ignoreTimeScale, for other code to read.
 */
using UnityEngine;

public class AudioSourceSettings : MonoBehaviour
{
    public bool ignoreTimeScale;
}
