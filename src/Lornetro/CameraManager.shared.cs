/*
 * Keeps the camera manager's current and secondary camera types, a map from camera type to camera,
 * and how the camera tracks its target; SetActiveCamera forwards to a wider overload.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lornetro;

namespace Lornetro
{
	public partial class CameraManager : MonoBehaviour
	{
        // Comparison
        public sealed class CameraTypeEnumComparer : IEqualityComparer<CameraTypes>
        {
            /// <summary>
            /// Shared instance, since the comparer holds no state.
            /// </summary>
            public static readonly CameraTypeEnumComparer Instance = new CameraTypeEnumComparer();

            public bool Equals(CameraTypes x, CameraTypes y)
            {
                return x == y;
            }

            public int Compare(CameraTypes x, CameraTypes y)
            {
                // Subtracts the underlying int values, so the sign gives the order, e.g. 5 - 2 = 3
                // means x sorts after y.
                return x - y;
            }

            public int GetHashCode(CameraTypes obj)
            {
                return ((int)obj).GetHashCode();
            }
        }

		// How the current camera follows its target (see Update).
		public enum TargetTypes
		{
			WorldStatic,
			RelativeStatic,
			RelativeDynamic,
			RelativeDynamic_Yonly,
		}

		public CameraTypes currentCameraType;
		private CameraTypes secondCameraType;
		private CameraTypes secondCamera;
		private Dictionary<CameraTypes, Camera> cameraTypes;
		private TargetTypes targetType;

		public void SetActiveCamera(CameraTypes ct, CameraTypes sc = CameraTypes.NONE, VisualPlayerAgent caster = null)
		{
			SetActiveCamera(ct, sc, caster, null);
		}
	}
}
