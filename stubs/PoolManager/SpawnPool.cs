// Stand-in for Path-o-logical Games' PathologicalGames.SpawnPool: registers itself in PoolManager.Pools under its
// poolName, spawns instances of its prefabs (reusing despawned ones, else instantiating) and despawns them by
// deactivating them under the pool. A prefab it does not hold yet comes from the host's assets by its name, as the
// pool's scene would hand it over (UnityEngine.StandIn.Assets). It lists its spawned instances in the order they were spawned.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		private readonly List<PrefabPool> prefabPools = new List<PrefabPool>();
		private readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
		private readonly List<Transform> spawned = new List<Transform>();

		public int Count
		{
			get { return spawned.Count; }
		}

		public Transform this[int index]
		{
			get { return spawned[index]; }
		}

		private void Awake()
		{
			if (string.IsNullOrEmpty(poolName))
			{
				poolName = gameObject.name;
			}
			PoolManager.Pools[poolName] = this;
		}

		private void OnDestroy()
		{
			SpawnPool registered;
			if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this)
			{
				PoolManager.Pools.Remove(poolName);
			}
		}

		private Transform group
		{
			get { return transform; }
		}

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (GetPrefabPool(prefabPool.prefab) != null)
			{
				Debug.LogError(string.Format("SpawnPool {0}: prefab '{1}' already has a PrefabPool", poolName, prefabPool.prefab.name));
				return;
			}
			prefabPools.Add(prefabPool);
			prefabs[prefabPool.prefab.name] = prefabPool.prefab;
		}

		public PrefabPool GetPrefabPool(Transform prefab)
		{
			foreach (PrefabPool prefabPool in prefabPools)
			{
				if (prefabPool.prefab == prefab)
				{
					return prefabPool;
				}
			}
			return null;
		}

		public PrefabPool GetPrefabPool(GameObject prefab)
		{
			return prefab == null ? null : GetPrefabPool(prefab.transform);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			Transform instance = Take(prefab, parent);
			instance.position = pos;
			instance.rotation = rot;
			return instance;
		}

		public Transform Spawn(Transform prefab, Transform parent)
		{
			return Take(prefab, parent);
		}

		public Transform Spawn(Transform prefab)
		{
			return Take(prefab, group);
		}

		public Transform Spawn(GameObject prefab, Transform parent)
		{
			return Take(prefab.transform, parent);
		}

		public AudioSource Spawn(AudioSource prefab, Transform parent)
		{
			return Take(prefab.transform, parent).GetComponent<AudioSource>();
		}

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, Transform parent)
		{
			Transform prefab = FindPrefab(prefabName);
			return prefab == null ? null : Spawn(prefab, pos, rot, parent);
		}

		public Transform Spawn(string prefabName, Transform parent)
		{
			Transform prefab = FindPrefab(prefabName);
			return prefab == null ? null : Spawn(prefab, parent);
		}

		public bool IsSpawned(Transform instance)
		{
			return instance != null && FindPoolOf(instance) != null;
		}

		public void Despawn(Transform instance)
		{
			Despawn(instance, group);
		}

		public void Despawn(Transform instance, Transform parent)
		{
			PrefabPool prefabPool = FindPoolOf(instance);
			if (prefabPool == null)
			{
				Debug.LogError(string.Format("SpawnPool {0}: {1} was not spawned by this pool", poolName, instance == null ? "null" : instance.name));
				return;
			}
			prefabPool.spawned.Remove(instance);
			spawned.Remove(instance);
			prefabPool.despawned.Add(instance);
			instance.gameObject.SetActive(false);
			instance.SetParent(parent != null ? parent : group, false);
		}

		public void Despawn(Transform instance, float seconds)
		{
			Despawn(instance, seconds, group);
		}

		public void Despawn(Transform instance, float seconds, Transform parent)
		{
			StartCoroutine(DespawnAfter(instance, seconds, parent));
		}

		public void DespawnAll()
		{
			foreach (PrefabPool prefabPool in prefabPools)
			{
				foreach (Transform instance in prefabPool.spawned.ToArray())
				{
					Despawn(instance);
				}
			}
		}

		// Despawns everything and destroys every instance the pool holds; its prefabs stay registered.
		public void Cleanup()
		{
			StopAllCoroutines();
			DespawnAll();
			foreach (PrefabPool prefabPool in prefabPools)
			{
				foreach (Transform instance in prefabPool.despawned)
				{
					if (instance != null)
					{
						Destroy(instance.gameObject);
					}
				}
				prefabPool.despawned.Clear();
			}
		}

		private IEnumerator DespawnAfter(Transform instance, float seconds, Transform parent)
		{
			yield return new WaitForSeconds(seconds);
			if (instance != null && IsSpawned(instance))
			{
				Despawn(instance, parent);
			}
		}

		private Transform FindPrefab(string prefabName)
		{
			Transform prefab;
			if (!prefabs.TryGetValue(prefabName, out prefab))
			{
				GameObject asset = (GameObject)UnityEngine.StandIn.Assets.Find(prefabName, typeof(GameObject), true);
				if (asset != null)
					return prefabs[prefabName] = asset.transform;
				Debug.LogError(string.Format("SpawnPool {0}: no prefab named '{1}'", poolName, prefabName));
				return null;
			}
			return prefab;
		}

		private PrefabPool FindPoolOf(Transform instance)
		{
			foreach (PrefabPool prefabPool in prefabPools)
			{
				if (prefabPool.spawned.Contains(instance))
				{
					return prefabPool;
				}
			}
			return null;
		}

		private Transform Take(Transform prefab, Transform parent)
		{
			PrefabPool prefabPool = GetPrefabPool(prefab);
			if (prefabPool == null)
			{
				// A new PrefabPool here has none of Path-o-logical's preload, instance-limit or
				// culling settings, so this stub makes as many instances as are asked for.
				prefabPool = new PrefabPool(prefab);
				CreatePrefabPool(prefabPool);
			}
			prefabPool.despawned.RemoveAll(instance => instance == null);
			Transform taken;
			if (prefabPool.despawned.Count > 0)
			{
				taken = prefabPool.despawned[0];
				prefabPool.despawned.RemoveAt(0);
				taken.SetParent(parent, false);
			}
			else
			{
				// Each new instance keeps the prefab's exact name, whereas Path-o-logical's pool
				// appends a three-digit running count to it, as in "Bullet001".
				taken = Instantiate(prefab, parent);
				taken.name = prefab.name;
			}
			taken.gameObject.SetActive(true);
			prefabPool.spawned.Add(taken);
			spawned.Add(taken);
			return taken;
		}
	}
}
