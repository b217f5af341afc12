/*
 * Shortens or ends the lifetime of particles from the listed particle systems once they come
 * within radius of point. Each frame it copies a system's live particles into one shared buffer
 * and converts local-space positions to world space. A particle inside the radius is either killed
 * at once or has its remaining lifetime drained, scaled by a curve over normalized distance. The
 * buffer is then written back. SetUpKiller sizes the buffer to the largest maxParticles seen and
 * runs on enable and on every add or remove; point falls back to this object's transform.
 */
using Lornetro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackcombKillParticlesWhenRadiusEntered : MonoBehaviour
{
    public Transform point;
    public List<ParticleSystem> systems = new List<ParticleSystem>();
    public float radius = 1.0f;

    public bool instant = true;
    [BoolDependent("instant", false)]
    public float leechAmount = 1.0f;
    [BoolDependent("instant", false)]
    public AnimationCurve leechOverDistance = AnimationCurve.Linear(0, 1, 1, 1);

    private int maxParticleCount;
    private ParticleSystem.Particle[] particles;

    void OnEnable()
    {
        SetUpKiller();
    }

    private void SetUpKiller()
    {
        for (var i = 0; i < systems.Count; ++i) {
            if (systems[i] != null) {
                // The running maximum is never reset, so removing a system leaves the count, and
                // the buffer size, at the largest value seen so far.
                maxParticleCount = Mathf.Max(systems[i].main.maxParticles, maxParticleCount);
            }
        }

        CreateParticleArray();

        if (point == null) {
            point = transform;
        }
    }

    void Update()
    {
        var frameTime = Time.deltaTime;
        float radiusSq = radius * radius;
        for (var s_index = 0; s_index < systems.Count; ++s_index) {
            ParticleSystem sys = systems[s_index];
            if (sys == null || sys.particleCount == 0) {
                continue;
            }
            // GetParticles fills the shared buffer and returns how many slots hold this system's
            // particles; only those slots are read and written back below.
            int newParticleCount = sys.GetParticles(particles);

            for (var i = 0; i < newParticleCount; ++i) {
                Vector3 particlePos = particles[i].position;

                // Distance is measured in world space, so local-space particles are moved through
                // the system's transform first.
                if (sys.main.simulationSpace == ParticleSystemSimulationSpace.Local) {
                    particlePos = sys.transform.TransformPoint(particlePos);
                }

                Vector3 diff = point.position - particlePos;
                if (diff.sqrMagnitude < radiusSq) {
                    if(!instant) {
                        // Drain rate is frameTime × leechAmount × curve(distance/radius); with
                        // radius 2, a particle 1 away, leechAmount 1 and a 0.02 s frame, lifetime
                        // drops by 0.02 × curve(0.5).
                        particles[i].remainingLifetime -= frameTime * leechAmount * leechOverDistance.Evaluate(diff.magnitude / radius);
                    } else {
                        // A remaining lifetime below zero makes the particle system drop the
                        // particle.
                        particles[i].remainingLifetime = -1;
                    }
                }
            }

            // Writing back only newParticleCount slots keeps data left over from a larger system
            // in the buffer from reaching this one.
            systems[s_index].SetParticles(particles, newParticleCount);
        }
    }

    public void AddParticleSystem(ParticleSystem system)
    {
        systems.Add(system);
        SetUpKiller();
    }

    public void AddAutoRemovedParticle(ParticleSystem system, float removedAfterSeconds)
    {
        systems.Add(system);
        SetUpKiller();
        StartCoroutine(RemoveAfterSeconds(system, removedAfterSeconds));
    }

    IEnumerator RemoveAfterSeconds(ParticleSystem system, float time)
    {
        yield return new WaitForSeconds(time);
        RemoveParticleSystem(system);
    }

    public void RemoveParticleSystem(ParticleSystem system)
    {
        systems.Remove(system);
        SetUpKiller();
    }

    public void CreateParticleArray()
    {
        // Reallocates only when the buffer is missing or too small, so an oversized buffer is
        // kept.
        if (particles == null || particles.Length < maxParticleCount) {
            particles = new ParticleSystem.Particle[maxParticleCount];
        }
    }
}
