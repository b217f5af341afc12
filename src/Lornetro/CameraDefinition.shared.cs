/*
 * Inspector-set camera type, position type and ShowVisualAgent setting of this camera.
 */
using UnityEngine;

namespace Lornetro {
    public partial class CameraDefinition : MonoBehaviour {

        public CameraTypes cameraType;
        public CameraPositionType cameraPositionType;
        public ShowVisualAgent showVisualAgents;
    }
}
