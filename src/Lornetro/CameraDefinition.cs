/*
 * Holds settings for one battle camera. Awake copies the attached Camera's field of view into
 * fieldOfView, which stays 0 when there is no Camera.
 */
using UnityEngine;

namespace Lornetro {
    public partial class CameraDefinition : MonoBehaviour {

        public float fieldOfView { get; set; }
        
        public Camera secondaryCamera;
        public int secondaryCameraTransition;

        public float countdownTime;
        public float waitForCamSwitch;
        public bool hideHealthBars;

        public Transform offsetRegular;
        public Transform offsetPVP;

        public bool prefabScaleIsTargetScale;
        public Transform prefabRoot;

        public void Awake() {
            Camera cam = this.GetComponent<Camera>();
            if (cam != null) {
                this.fieldOfView = cam.fieldOfView;
            }
        }

        /// <summary>
        /// Unity runs this constructor before applying serialized data, so saved Inspector values
        /// such as countdownTime override these defaults.
        /// </summary>
        public CameraDefinition() {
            this.cameraType = CameraTypes.Main;
            this.cameraPositionType = CameraPositionType.WorldStatic;
            this.countdownTime = 5f;
        }
    }
}
