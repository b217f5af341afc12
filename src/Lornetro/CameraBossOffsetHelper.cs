/*
 * Moves the object it sits on to one of several preset camera poses and back. Start records the
 * object's world position and rotation as the default. EnableCustomOffset picks an OffsetInfo by
 * class and type, copies that entry's transform pose onto the object and reports its field of
 * view, and ResetOffset restores the recorded pose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lornetro {
    public partial class CameraBossOffsetHelper : MonoBehaviour {

        [Serializable]
        public partial class OffsetInfo {
            public Transform offsetTransform;
            [HideInInspector]
            public Vector3 offsetPosition;
            [HideInInspector]
            public Vector3 offsetRotation;
            [Range(20, 60)]
            public float fovOverride = 40;

            /// <summary>
            /// Copies world position and rotation only; scale is left unchanged.
            /// </summary>
            public void ToggleOffset(GameObject go) {
                go.transform.position = offsetTransform.position;
                go.transform.eulerAngles = offsetTransform.eulerAngles;
            }
        }


        [HideInInspector]
        public Vector3 defaultCamOffsetPosition;
        [HideInInspector]
        public Vector3 defaultCamOffsetRotation;

        [ReorderableList]
        public List<OffsetInfo> CameraOffsets;

        private bool defaultSet = false;

        private void Start() {
            this.defaultCamOffsetPosition = this.gameObject.transform.position;
            this.defaultCamOffsetRotation = this.gameObject.transform.eulerAngles;
            this.defaultSet = true;
        }

        public bool EnableCustomOffset(OffsetClasses offsetClass, OffsetTypes offsetType, ref float fov) {
            bool toggledProperOffset = false;
            // The first matching entry wins. fov is written only when a match is found, so on
            // failure the caller's value is kept.
            for (int i = 0; i < CameraOffsets.Count; i++) {
                if (CameraOffsets[i].offsetClass == offsetClass && CameraOffsets[i].offsetType == offsetType) {
                    toggledProperOffset = true;
                    CameraOffsets[i].ToggleOffset(this.gameObject);
                    fov = CameraOffsets[i].fovOverride;
                    break;
                }
            }

            // Fallback order is the requested class and type, then the Default class with the same
            // type, then the Default class and type. The chain starts only when the requested
            // class is not Default, and the recursive calls pass Default, so recursion stops after
            // one level.
            if (!toggledProperOffset && offsetClass != OffsetClasses.Default) {
                toggledProperOffset = EnableCustomOffset(OffsetClasses.Default, offsetType, ref fov);
                if (!toggledProperOffset && offsetType != OffsetTypes.Default) {
                    toggledProperOffset = EnableCustomOffset(OffsetClasses.Default, OffsetTypes.Default, ref fov);
                }
            }

            return toggledProperOffset;
        }

        public void ResetOffset() {
            // Does nothing until Start has recorded the default pose.
            if (this.defaultSet) {
                this.gameObject.transform.position = this.defaultCamOffsetPosition;
                this.gameObject.transform.eulerAngles = this.defaultCamOffsetRotation;
            }
        }
    }
}
