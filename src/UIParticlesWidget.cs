using UnityEngine;

// Class: UIParticlesWidget
//
// Particle effects shown in the UI (under a button): Play restarts them.
//
public class UIParticlesWidget : MonoBehaviour
{
    public void Play()
    {
        gameObject.SetActive(true);
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
        {
            particles.Clear();
            particles.Play();
        }
    }
}
