using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalleMex
{
	/// <summary>
	/// Loads the game's assets: from the downloaded asset bundles where the asset manifest names them, else from
	/// the resources. Assets are taken through airlocks (LoadingAirLock) that hold them until they are disposed.
	/// Also tells its listeners, in priority order, when a scene has replaced the previous one.
	/// </summary>
	public partial class ResourceLoader : Singleton<ResourceLoader>
	{
		public enum SceneReplacedCallbackPriority
		{
			First,
			Normal,
			Last
		}

		readonly SortedDictionary<SceneReplacedCallbackPriority, List<Action<Scene>>> _sceneReplacedCallbacks =
			new SortedDictionary<SceneReplacedCallbackPriority, List<Action<Scene>>>();
		bool _listening;

		public static new void ResetStaticVariables()
		{
			Singleton<ResourceLoader>.SingletonResetStaticVariables();
		}

		public static AsyncOperation UnloadUnusedAssetsAso()
		{
			return Resources.UnloadUnusedAssets();
		}

		public static void UnloadUnusedAssets()
		{
			Resources.UnloadUnusedAssets();
		}

		public void RegisterSceneReplacedCallback(Action<Scene> callback, SceneReplacedCallbackPriority priority)
		{
			if (callback == null)
			{
				return;
			}

			List<Action<Scene>> callbacks;
			if (!_sceneReplacedCallbacks.TryGetValue(priority, out callbacks))
			{
				callbacks = new List<Action<Scene>>();
				_sceneReplacedCallbacks[priority] = callbacks;
			}
			if (!callbacks.Contains(callback))
			{
				callbacks.Add(callback);
			}

			if (!_listening)
			{
				_listening = true;
				SceneManager.sceneLoaded += OnSceneLoaded;
			}
		}

		public void UnregisterSceneReplacedCallback(Action<Scene> callback, SceneReplacedCallbackPriority priority)
		{
			List<Action<Scene>> callbacks;
			if (_sceneReplacedCallbacks.TryGetValue(priority, out callbacks))
			{
				callbacks.Remove(callback);
			}
		}

		protected override void OnDestroy()
		{
			if (_listening)
			{
				SceneManager.sceneLoaded -= OnSceneLoaded;
				_listening = false;
			}
			base.OnDestroy();
		}

		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (mode != LoadSceneMode.Single)
			{
				return;
			}

			foreach (KeyValuePair<SceneReplacedCallbackPriority, List<Action<Scene>>> kvp in _sceneReplacedCallbacks)
			{
				foreach (Action<Scene> callback in kvp.Value.ToArray())
				{
					callback(scene);
				}
			}
		}

		/// <summary>
		/// The asset at folder/name, or null.
		/// </summary>
		public UnityEngine.Object GetAsset(string folder, string name, LoadingCache cache)
		{
			string path = string.IsNullOrEmpty(folder) ? name : folder + "/" + name;
			if (cache != null)
			{
				return cache.GetAsset(path);
			}
			return LoadAsset(path);
		}

		/// <summary>
		/// Loads the asset over the next frames and hands it to onLoaded (null when it can't be had).
		/// </summary>
		public Coroutine LoadAsync(string path, Action<string, UnityEngine.Object> onLoaded)
		{
			return StartCoroutine(LoadAssetAsync(path, onLoaded));
		}

		IEnumerator LoadAssetAsync(string path, Action<string, UnityEngine.Object> onLoaded)
		{
			UnityEngine.Object asset = null;

			AssetBundleManager.ManagedAssetBundle bundle;
			string bundlePath;
			if (FindInBundles(path, out bundle, out bundlePath))
			{
				yield return bundle.LoadAssetAsync(bundlePath, (p, a) => asset = a);
			}
			else
			{
				ResourceRequest request = Resources.LoadAsync(StripExtension(path));
				while (!request.isDone)
				{
					yield return null;
				}
				asset = request.asset;
			}

			if (onLoaded != null)
			{
				onLoaded(path, asset);
			}
		}

		/// <summary>
		/// The asset at the path: from its asset bundle when the manifest names it, else from the resources.
		/// </summary>
		public static UnityEngine.Object LoadAsset(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			AssetBundleManager.ManagedAssetBundle bundle;
			string bundlePath;
			if (FindInBundles(path, out bundle, out bundlePath))
			{
				UnityEngine.Object asset = bundle.LoadAsset(bundlePath);
				if (asset != null)
				{
					return asset;
				}
			}
			return Resources.Load(StripExtension(path));
		}

		static bool FindInBundles(string path, out AssetBundleManager.ManagedAssetBundle bundle, out string bundlePath)
		{
			bundle = null;
			bundlePath = null;

			if (AssetsDictionary.Instance == null || !Singleton<AssetBundleManager>.Exists)
			{
				return false;
			}

			AssetElement element = AssetsDictionary.Instance.GetAssetElementByString(path);
			BundleElement bundleElement = AssetsDictionary.Instance.GetBundleElementByString(path);
			if (element == null || bundleElement == null)
			{
				return false;
			}

			bundle = AssetBundleManager.Instance.GetBundle(bundleElement.sha1);
			bundlePath = element.path;
			return bundle != null;
		}

		static string StripExtension(string path)
		{
			string extension = Path.GetExtension(path);
			return string.IsNullOrEmpty(extension) ? path : path.Substring(0, path.Length - extension.Length);
		}
	}
}
