using UnityEngine;
using System;
using Lornetro;

namespace Lornetro
{
	public partial class CameraManager : MonoBehaviour
	{
        // Comparison
        public sealed class CameraTypeEnumComparer
        {
            public static readonly CameraTypeEnumComparer Instance = new CameraTypeEnumComparer();

            public bool Equals(CameraTypes x, CameraTypes y)
            {
                return x == y;
            }

            public int Compare(CameraTypes x, CameraTypes y)
            {
                return x - y;
            }

            public int GetHashCode(CameraTypes obj)
            {
                return ((int)obj).GetHashCode();
            }
        }
	}
}
