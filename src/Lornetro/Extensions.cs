using UnityEngine;


using TalviNia;

using online.common.services.photon;

namespace Lornetro
{
    public static class Extensions
    {
        const float LOWQUALITYPARTICLESIZE = 0.1f;
        const int LOWQUALITYPARTICLECOUNT = 2;

        // Set all particle systems within the prefab to stop emitting but not attempt to delete existing particles - Super Low quality mode
        // Set all particle systems within the prefab to emit but with a cap on total spawned particles - Low quality mode
        // Leave particle systems within the prefab alone if Mid or High quality mode
        public static void OptimizeParticles(this DeviceQualityManager dqm, GameObject obj, bool cullVFXHigh = false)
        {
            const string layerEmptyName = "EMPTY-Don'tUse";
            const string tagDontCullVFX = "DONT_CULL_IN_HQ_VFX";
            
            bool deviceHighQuality = dqm.VFXHighQuality();

            if (deviceHighQuality)
            {
                return;
            }

            int ignoreLayer = LayerMask.NameToLayer(layerEmptyName);
            bool vfxOn = dqm.VFXEnabled();
			ParticleSystem[] pfxs = obj.GetComponentsInChildren<ParticleSystem>(true);

            foreach(ParticleSystem pfx in pfxs)
            {
                ParticleSystemRenderer psr = pfx.gameObject.GetComponent<ParticleSystemRenderer>();
                
                bool dontCullVFX = pfx.gameObject.CompareTag(tagDontCullVFX);

                if (pfx.gameObject.layer == ignoreLayer)
                {
                    continue;
                }

                if (cullVFXHigh && dontCullVFX)
                {
                    pfx.gameObject.SetActive(false);
                }
                else if (!vfxOn)
                {
                    psr.maxParticleSize = 0;
                    ParticleSystem.MainModule main = pfx.main;
                    main.maxParticles = 0;
                    ParticleSystem.EmissionModule emission = pfx.emission;
                    emission.enabled = false;
                    pfx.Stop();
                }
                else
                {
                    psr.maxParticleSize = Mathf.Min(psr.maxParticleSize, LOWQUALITYPARTICLESIZE);
                    ParticleSystem.MainModule main = pfx.main;
                    main.maxParticles = Mathf.Min(pfx.main.maxParticles, LOWQUALITYPARTICLECOUNT);
                }
            }
        }

        // For use in Low quality mode ONLY!
        // Disable all lights within the hierarchy when shadow mapping is off
        public static void OptimizeShadows(this DeviceQualityManager dqm, GameObject obj)
        {
            bool shadowsOn = dqm.ShadowMappingEnabled();
            
            if (!shadowsOn)
            {
                Light[] lights = obj.GetComponentsInChildren<Light>(true);

                foreach (Light light in lights)
                {
                    light.enabled = false;
				}
            }
        }

        // Enable / disable particle systems within a prefab
        public static  void SetVFXEnabled(this GameObject obj, bool enabled)
        {
            ParticleSystem[] pfxs = obj.GetComponentsInChildren<ParticleSystem>(true);

            foreach (ParticleSystem pfx in pfxs)
            {
                ParticleSystem.EmissionModule emission = pfx.emission;
                emission.enabled = enabled;
                if (!enabled)
                {
                    pfx.Stop();
                    pfx.Clear();
                }
                else
                {
                    pfx.Play();
                }
            }
        }

        public static void UpdateShaders(this GameObject gob)
        {
        }
    }
}
