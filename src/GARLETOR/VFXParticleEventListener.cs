/*
 * Drives a child particle system's emission for a VFX event listener. Initialize first registers
 * with a VisualObject through the base class, then takes the first ParticleSystem on this object
 * or its children and turns emission off until TurnOn; TurnOn and TurnOff do nothing when none was
 * found.
 */
using UnityEngine;

namespace GARLETOR
{
    public class VFXParticleEventListener : VFXEventListener
    {
        ParticleSystem particleSystemOwner;
        public override void Initialize()
        {
            base.Initialize();
            particleSystemOwner = transform.GetComponentInChildren<ParticleSystem>();

            if (particleSystemOwner != null)
            {
                // EmissionModule is a struct wrapper, but setting enabled on this local copy still
                // changes the particle system, so no write-back is needed.
                var emitter = particleSystemOwner.emission;
                emitter.enabled = false;
            }
            else
            {
                GARLETORDebug.LogError("Missing ParticleEmitter for VFXEventListener");
            }
        }

        public override void TurnOn()
        {
            if (particleSystemOwner != null)
            {
                var emitter = particleSystemOwner.emission;
                emitter.enabled = true;
            }
        }

        public override void TurnOff()
        {
            if (particleSystemOwner != null)
            {
                var emitter = particleSystemOwner.emission;
                emitter.enabled = false;
            }
        }
    }
}
