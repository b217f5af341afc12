using UnityEngine;

// Controls for this object's particle system and the ones under it.
public class ParticleSystemControls : MonoBehaviour
{
    public void KillAllParticles()
    {
        foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
        {
            system.Stop(true);
            system.Clear(true);
        }
    }
}
