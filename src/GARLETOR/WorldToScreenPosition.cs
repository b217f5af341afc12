/*
 * Each frame while isEnabled, places this UI object over targetTransform's world position plus
 * offsets, projecting from the world camera into the UI camera with NGUIMath.OverlayPosition. Both
 * cameras are looked up lazily and retried on every call until found. A target behind the world
 * camera sends the object to a far off-screen local position.
 */
using Lornetro;
using UnityEngine;

namespace GARLETOR
{
    public class WorldToScreenPosition : MonoBehaviour
    {
        /// <summary>
        /// A local position used to hide the object while its target is behind the camera.
        /// </summary>
        private static readonly Vector3 outOfScreenPosition = new Vector3(5000.0f, 5000.0f, 0.0f);

        // target transform to world to screen
        public Transform targetTransform;
        private Vector3 worldPos;

        private Camera uiCam;
        private Camera worldCam;
        private Transform cachedTransform;

        public Vector3 offsets = Vector3.zero;
        public bool isEnabled = true;

        void Awake()
        {
            cachedTransform = transform;
        }

        void Update()
        {
            if (isEnabled)
            {
                UpdatePosition();
            }
        }

        public void UpdatePosition()
        {
            // Uses CameraManager's current camera when available, otherwise Camera.main.
            if (worldCam == null)
            {
                if (CameraManager.Instance != null)
                {
                    worldCam = CameraManager.Instance.currentCamera;
                }
                else
                {
                    worldCam = Camera.main;
                }
            }

            if (uiCam == null)
            {
                // Takes the first Camera found under the ScreenManager's object.
                uiCam = ScreenManager.Instance.gameObject.GetComponentInChildren<Camera>();
            }

            if (targetTransform != null &&
                worldCam != null &&
                uiCam != null)
            {
                // A negative depth means the target is behind the world camera.
                if (worldCam.WorldToScreenPoint(targetTransform.position).z < 0)
                {
                    transform.localPosition = outOfScreenPosition;
                }
                else
                {
                    worldPos.x = targetTransform.position.x + offsets.x;
                    worldPos.y = targetTransform.position.y + offsets.y;
                    worldPos.z = targetTransform.position.z + offsets.z;
                    // we use NGUIMath.OverlayPosition because it takes the UI projection into account (ScreenManager config)
                    NGUIMath.OverlayPosition(cachedTransform, worldPos, worldCam, uiCam);

                    // Passing through a Vector2 drops z, so a local position of (12, 40, 3)
                    // becomes (12, 40, 0).
                    Vector2 localPos = cachedTransform.localPosition;
                    cachedTransform.localPosition = localPos;
                }
            }
        }
    }
}
