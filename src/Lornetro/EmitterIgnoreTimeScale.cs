/*
 * When ignoreTimeScale is set, advances the sibling particle system each frame by unscaled delta
 * time, so it keeps playing while Time.timeScale is slowed or zero.
 */
using UnityEngine;

namespace Lornetro
{
    [RequireComponent(typeof(ParticleSystem))]
    public class EmitterIgnoreTimeScale : MonoBehaviour
    {
        public bool ignoreTimeScale = false;
        private ParticleSystem mySystem;

        void Start()
        {
            mySystem = gameObject.GetComponent<ParticleSystem>();
        }

        void Update()
        {
            if (ignoreTimeScale)
            {
                // Includes child systems and continues without restarting.
                mySystem.Simulate(Time.unscaledDeltaTime, true, false);
            }
        }
    }
}
