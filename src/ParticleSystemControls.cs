using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemControls : MonoBehaviour
{
    private ParticleSystem pSystem;

    void Awake()
    {
        pSystem = GetComponent<ParticleSystem>();
    }

    public void KillAllParticles()
    {
        if (pSystem == null)
            pSystem = GetComponent<ParticleSystem>();
        if (pSystem != null)
            pSystem.Clear(true);
    }
}
