// Part of the Unity stand-in (no Unity counterpart): the host's asset database. The host registers the prefabs and
// assets its project would hold under their Resources paths, and may answer (Unlisted) for the project's other assets;
// Resources.Load hands registered assets out before looking for files, and the host's answers after.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class Assets
	{
		static readonly Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> made = new Dictionary<string, Object>();
		static GameObject prefabs;

		/// <summary>The host's asset for a path and type that nothing registered and no file holds; null where it has none.</summary>
		public static Func<string, Type, Object> Unlisted;

		public static void Register(string path, Func<Object> make)
		{
			makers[path] = make;
			made.Remove(path);
		}

		/// <summary>A new prefab's root: an asset outside the scene (it wakes no scripts), whose copies are made active.</summary>
		public static GameObject NewPrefab(string name)
		{
			return NewPrefab(new GameObject(name));
		}

		/// <summary>Makes an object a prefab's root, out of the scene or prefab that held it.</summary>
		public static GameObject NewPrefab(GameObject prefab)
		{
			if (prefabs == null)
			{
				prefabs = new GameObject("Prefabs");
				prefabs.SetActive(false);
				Object.DontDestroyOnLoad(prefabs);
			}
			prefab.transform.SetParent(prefabs.transform, false);
			return prefab;
		}

		internal static Object Find(string path, Type type)
		{
			return Find(path, type, false);
		}

		internal static Object Find(string path, Type type, bool unlisted)
		{
			Object asset;
			if (!made.TryGetValue(path, out asset) || asset == null)
			{
				Func<Object> make;
				if (makers.TryGetValue(path, out make))
					asset = make();
				else if (unlisted && Unlisted != null)
					asset = Unlisted(path, type);
				if (asset != null)
					made[path] = asset;
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
