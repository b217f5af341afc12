using UnityEngine;
using UnityEngine.Serialization;

namespace Lornetro
{
    /// <summary>
    /// Flags that the spawn code reads from a VFX prefab.
    /// </summary>
    public class HitEffectHelper : MonoBehaviour
    {
        public bool faceTarget;
        /// <summary>
        /// Keeps values saved under the earlier targetOrient name.
        /// </summary>
        [FormerlySerializedAs("targetOrient")]
        public bool parent = true;
    }
}
