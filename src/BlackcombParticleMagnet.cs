/*
 * Pulls the particles of the listed systems toward point by adding velocity every frame, in the
 * editor as well as in play mode. The pull is force times three curves: one over the system's
 * normalized playback time, one over distance scaled by maxDistance, and one over each particle's
 * normalized age. Local-space particles are converted to world space, adjusted, and converted back
 * before SetParticles. A single shared buffer is sized by SetUpMagnet to the largest maxParticles
 * seen; it runs on enable and on every add or remove. On disable, ClearParticleSystems can
 * deactivate the game objects of all listed systems.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BlackcombParticleMagnet : MonoBehaviour
{
    public Transform point;
    public List<ParticleSystem> systems = new List<ParticleSystem>();
    public float force = 5.0f;
    public float maxDistance = 10.0f;
    public AnimationCurve forceOverDistance = AnimationCurve.Linear(0, 1, 1, 1);
    public AnimationCurve forceOverSystemLifetime = AnimationCurve.Linear(0, 1, 1, 1);
    public AnimationCurve forceOverParticleLifetime = AnimationCurve.Linear(0, 1, 1, 1);
    public bool deactivateParticlesOnDisable = true;

    private int maxParticleCount;
    private ParticleSystem.Particle[] particles;

    void OnEnable()
    {
        SetUpMagnet();
    }

    void OnDisable()
    {
        ClearParticleSystems();
    }

    public void SetUpMagnet()
    {
        if (systems != null) {
            for (var i = 0; i < systems.Count; ++i) {
                if (systems[i] != null) {
                    // The maximum only grows; removing a system does not shrink the count or the
                    // buffer.
                    maxParticleCount = System.Math.Max(systems[i].main.maxParticles, maxParticleCount);
                }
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
        for (var s_index = 0; s_index < systems.Count; ++s_index) {
            ParticleSystem sys = systems[s_index];

            if (sys == null) {
                continue;
            }

            if (sys.particleCount == 0) {
                continue;
            }

            int newParticleCount = sys.GetParticles(particles);

            // System time is normalized as (time - startDelay) / duration. With duration 4, a
            // start delay of 1 and time 7 on a looping system, t is 6 % 4 = 2, then 0.5.
            float t = sys.time;

            // Only the constant value of startDelay is read, so a curve or random-range delay is
            // not reflected here.
            t -= sys.main.startDelay.constant;

            if (sys.main.loop) {
                t %= sys.main.duration;
            }

            t /= sys.main.duration;
            // Evaluated once per system, since every particle of the system shares the same
            // playback time.
            float sysLifetimeForce = forceOverSystemLifetime.Evaluate(t);

            for (var i = 0; i < newParticleCount; ++i) {
                Vector3 particleVelocity = particles[i].velocity;
                Vector3 particlePos = particles[i].position;

                if (sys.main.simulationSpace == ParticleSystemSimulationSpace.Local) {
                    particleVelocity = sys.transform.TransformDirection(particleVelocity);
                    particlePos = sys.transform.TransformPoint(particlePos);
                }

                Vector3 diff = point.position - particlePos;

                float mag = diff.magnitude;
                float overallForce = force * sysLifetimeForce;
                // Distances beyond maxDistance give a curve input above 1; the value returned
                // there depends on the curve's wrap mode.
                overallForce *= forceOverDistance.Evaluate(mag / maxDistance);
                // Particle age runs from 0 at birth to 1 at death; 1 remaining of a 4 second start
                // lifetime gives 0.75.
                overallForce *= forceOverParticleLifetime.Evaluate(1.0f - particles[i].remainingLifetime / particles[i].startLifetime);

                // With force 5, all curves at 1 and a 0.02 s frame, speed toward the point grows
                // by 0.1. A particle exactly at the point has a zero normalized direction and gets
                // no pull.
                particleVelocity += frameTime * overallForce * diff.normalized;

                // Converts the world-space values back so what is stored matches the system's own
                // simulation space.
                if (systems[s_index].main.simulationSpace == ParticleSystemSimulationSpace.Local) {
                    particleVelocity = systems[s_index].transform.InverseTransformDirection(particleVelocity);
                    particlePos = systems[s_index].transform.InverseTransformPoint(particlePos);
                }

                particles[i].velocity = particleVelocity;
                particles[i].position = particlePos;
            }

            systems[s_index].SetParticles(particles, newParticleCount);
        }
    }

    public void AddParticleSystem(ParticleSystem system)
    {
        systems.Add(system);
        SetUpMagnet();
    }

    public void AddAutoRemovedParticle(ParticleSystem system, float removedAfterSeconds)
    {
        systems.Add(system);
        SetUpMagnet();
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
        SetUpMagnet();
    }

    public void ClearParticleSystems()
    {
        // Deactivates the whole game object of each system, not just its emission, and only when
        // deactivateParticlesOnDisable is set.
        if (systems != null && deactivateParticlesOnDisable) {
            for (int i = 0; i < systems.Count; ++i) {
                if (systems[i] != null) {
                    systems[i].gameObject.SetActive(false);
                }
            }
        }
    }

    private void CreateParticleArray()
    {
        // The buffer is created when missing and replaced only when too small for the current
        // maximum.
        if (particles == null) {
            particles = new ParticleSystem.Particle[maxParticleCount];
        }
        if (particles.Length < maxParticleCount) {
            particles = new ParticleSystem.Particle[maxParticleCount];
        }
    }
}
