using System;
using System.Diagnostics;

using PathologicalGames;

using GARLETOR;
using Lornetro;

using UnityEngine;
using TalviNia;

/// <summary>
/// A class for spawn one off visual effects.  Effects that are not tied to any
/// game object and zero or minimal logic in them.
/// </summary>
[RequireComponent(typeof(PathologicalGames.SpawnPool))]
public class VFXManager : MonoBehaviour
{
    SpawnPool pool;
    const float MAX_VFX_LIFETIME = 20.0f;
	
    void Awake()
    {
		pool = GetComponent<PathologicalGames.SpawnPool>();
	}

	/// <summary>
	/// Calculates the estimated length of the effect.
	/// </summary>
	/// <returns>The VFX's estimated lifetime or zero if it is a looping effect.</returns>
    public static float CalculateVFXLifetime(Transform effect, out bool looping)
    {
        float lifetime = 0.1f;

		ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>(false);
		for(int i =0; i < particles.Length ; ++i)
		{
            if ( particles[i].main.loop )
			{
				looping = true;
				return 0.0f;
			}
            lifetime = Mathf.Max (particles[i].main.duration + particles[i].main.startLifetime.constant, lifetime);
		}
		looping = false;
		return lifetime; 
	}

    public Transform SpawnVFX (Transform prefab, VisualPlayerAgent agent, AgentJoint place = AgentJoint.TORSO, bool bParent = false, string effectSelected = null)
    {
        if (agent != null)
        {
			Transform trans = agent.transform;
			if ( place != AgentJoint.ROOT )
			{
				trans = agent.GetJoint(place);
			}

            return SpawnVFX(prefab, trans, bParent, effectSelected);
        }

        return null;
    }

	public static ObjectSwitch FindObjectSwitch(Transform instance, string effect)
	{
		using (Benchmark.Start("Find ObjectSwitch"))
		{
			ObjectSwitch os = null;
			if(!string.IsNullOrEmpty(effect))
			{
				ObjectSwitch[] swtches = instance.GetComponentsInChildren<ObjectSwitch>(true);
				for(int i = 0; i < swtches.Length; ++i)
				{
					if(effect.Equals(swtches[i].name))
					{
						os = swtches[i];
						break;
					}
				}
			}
			return os;
		}
	}

    public static bool ShouldSpawnVFX(Transform prefab)
    {
        bool shouldSpawn = true;
        DeviceQualityManager quality = DeviceQualityManager.Instance;
        bool highQuality = quality.VFXHighQuality();
        if(!highQuality && prefab.gameObject.CompareTag(CoreTags.VFX_HQ))
        {
            shouldSpawn = false;
        }
       
        return shouldSpawn;
    }

    public Transform SpawnVFX (Transform prefab, Transform position, bool attachUnderPositionTranform = true, string effectSelected =null)
    {
        using (Benchmark.Start("(vm)SpawnVFX"))
        {
            if (!ShouldSpawnVFX(prefab))
            {
                return null;
            }

            // Create prefab pool if it doesn't exist
            if (pool.GetPrefabPool(prefab) == null)
            {
                pool.CreatePrefabPool(new PrefabPool(prefab));
            }

            Transform instance = null;

            if ( attachUnderPositionTranform )
            {
                Quaternion spawnRotation = Quaternion.Euler (0, 0, 0);
                instance = pool.Spawn(prefab, position.position, spawnRotation, position);

			    // This must be done to force the spawnpooldespawntimer to clear out its internal list
			    if(instance != null)
			    {
				    instance.gameObject.SetActive(false);
			    }
            }
            else
            {

                instance = pool.Spawn(prefab);
                if ( instance != null )
                {
                    instance.gameObject.SetActive(false);
                    if ( position != null )
                    {
                        instance.transform.position = position.position;
                    }
                }
            }

            if (instance != null)
            {
                Extensions.OptimizeParticles (DeviceQualityManager.Instance, instance.gameObject, true);

                instance.localScale = Vector3.one;
                instance.localRotation = Quaternion.identity;
                instance.gameObject.SetActive(true);	

				ObjectSwitch os = FindObjectSwitch(instance, effectSelected);
				if(os != null)
				{
					os.Activate(true);
				}
				else
				{
					ParticleSystem[] particles = instance.GetComponentsInChildren<ParticleSystem>(false);
					for(int i=0; i < particles.Length; ++i)
                    {
                        ParticleSystem.EmissionModule emitter = particles[i].emission;
                        emitter.enabled = true;
                    }
				
					bool looping = false;
					float lifetime = CalculateVFXLifetime(instance, out looping);
					
					if(!looping)
					{
                        //limit the effect time.
                        lifetime = Mathf.Min(lifetime, MAX_VFX_LIFETIME);
                        //schedule this effect in the object pool.
                        pool.Despawn(instance, lifetime, this.transform);
					}
				}

                Extensions.UpdateShaders(instance.gameObject);
				
            }

            return instance;
        }
	}

    //this function expire VFX, either deactivate it's proper object switch or deactivating it entirely
    public void ExpireVFX(Transform vfxSource, string effectSelected = null)
    {
        //if source not null, attempt to expire it
        if(vfxSource != null)
        {
            //if there is an object switch associated with the effect selected and it doesn't contain or is completely the "none" selection
            if (!string.IsNullOrEmpty(effectSelected) && !effectSelected.Contains(CoreTags.NONE_VISUAL_EFFECT))
            {
                //deactivate the object switch associated with the effect selected
                ObjectSwitch os = FindObjectSwitch(vfxSource, effectSelected);
                if (os != null)
                {
                    os.Activate(false);
                }
            }
            //else, despawn it, if it hasn't been despawn yet
            else if (pool.IsSpawned(vfxSource))
            {
                bool looping = false;
                CalculateVFXLifetime(vfxSource, out looping);

                if(looping)
                {
					//deactivate it in the pool.
					pool.Despawn(vfxSource, this.transform);
                }
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("Tried to despawn VFX that never was spawned");
        }
    }

    //force expire a VFX
    public void ForceExpireVFX(Transform vfxSource)
    {
        //if it hasn't been despawn yet
        if (pool.IsSpawned(vfxSource))
        {
            pool.Despawn(vfxSource, this.transform);
        }
    }

	#region Spawn Loot Dropoo
	public Transform SpawnLootDroop (Transform prefab, Transform position)
    {
        using ( Benchmark.Start("(vm)SpawnLootDroop") )
        {
		    
		    // Create prefab pool if it doesn't exist
		    if (pool.GetPrefabPool(prefab) == null)
		    {
			    pool.CreatePrefabPool(new PrefabPool(prefab));
		    }

		    Transform instance = null; 

		
			instance = pool.Spawn(prefab, position);
			if ( instance == null )
			{
				return null;
			}
			instance.gameObject.SetActive(false);
			if ( position != null )
			{
				instance.transform.position = position.position;
			}
            

		
		    Extensions.OptimizeParticles(DeviceQualityManager.Instance, instance.gameObject, true);
		
		    instance.localScale = Vector3.one;
		    instance.localEulerAngles = Vector3.zero;
		    
		    if (instance != null)
		    {
			    instance.gameObject.SetActive(true);			
		    }

		    return instance;
        }
	}

    // could be a looping lootdropp, despawn it and detached it from the world.
	public void CleanUpLootDrop(Transform instance, Transform position, float delay = 0.0f)
    {
		if (pool.IsSpawned(instance))
		{
			pool.Despawn(instance, delay);
			pool.Despawn(instance, delay, position);
		}
	}
	#endregion
}
