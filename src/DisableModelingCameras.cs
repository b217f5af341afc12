/*
 * Deactivates its own GameObject as soon as it wakes, and again in Start.
 */
using UnityEngine;

public class DisableModelingCameras : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive( false );
    }

    void Start()
    {
        gameObject.SetActive( false );
    }
}
