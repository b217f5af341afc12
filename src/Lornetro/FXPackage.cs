/*
 * A ScriptableObject asset that holds VFXInfo entries. It returns a new list of the entries whose
 * callType matches, in their stored order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lornetro
{
    [Serializable]
    public class FXPackage : ScriptableObject
    {
        [ReorderableList()]
        public List<VFXInfo> effects;

        public List<VFXInfo> GetEffectsByCallType(CallType ct)
        {
            List<VFXInfo> retVals = new List<VFXInfo>();
            // A null or empty list gives an empty result, not null.
            if (effects != null && effects.Count > 0)
            {
                for (int i = 0; i < effects.Count; i++)
                {
                    if (effects[i].callType == ct)
                    {
                        retVals.Add(effects[i]);
                    }
                }
            }
            return retVals;
        }
    }
}
