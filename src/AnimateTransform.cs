using UnityEngine;

// A camera's own transform animation; CameraManager switches it on when the camera becomes active.
public class AnimateTransform : MonoBehaviour
{
}
