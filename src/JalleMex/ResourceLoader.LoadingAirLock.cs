/*
 * Hands out assets and instances through a disposable airlock: GetAsset looks in the airlock's own
 * map, then the given cache or ResourceLoader.LoadAsset, then under the airlock's name;
 * CreateInstance clones an asset and records the clone. Dispose destroys the recorded clones and
 * empties both collections, after which GetAsset and CreateInstance return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalleMex
{
	public partial class ResourceLoader
	{
		/// <summary>
		/// Holds the assets loaded through it (and the instances it made) until it is disposed; then they are let go.
		/// A relative path that is not found as given is looked up under the airlock's name.
		/// </summary>
		public class LoadingAirLock : IDisposable
		{
			readonly string _name;
			readonly Dictionary<string, UnityEngine.Object> _assets = new Dictionary<string, UnityEngine.Object>();
			readonly List<UnityEngine.Object> _instances = new List<UnityEngine.Object>();
			bool _disposed;

			public LoadingAirLock(string name)
			{
				_name = name;
			}

			public UnityEngine.Object GetAsset(string path, LoadingCache cache = null)
			{
				if (_disposed || string.IsNullOrEmpty(path))
				{
					return null;
				}

				UnityEngine.Object asset;
				// An entry whose asset has since been destroyed compares equal to null, so it is
				// loaded again rather than returned.
				if (_assets.TryGetValue(path, out asset) && asset != null)
				{
					return asset;
				}

				asset = cache != null ? cache.GetAsset(path) : LoadAsset(path);
				// The fallback calls LoadAsset directly and skips the cache: with name "Hud" and
				// path "icons/star", "Hud/icons/star" is tried second.
				if (asset == null && !string.IsNullOrEmpty(_name))
				{
					asset = LoadAsset(_name + "/" + path);
				}

				if (asset == null)
				{
					Debug.LogWarning("LoadingAirLock " + _name + ": asset not found: " + path);
					return null;
				}

				// Stored under the path as given, so a fallback hit is found by the short path
				// next time.
				_assets[path] = asset;
				return asset;
			}

			public UnityEngine.Object CreateInstance(string path, Transform parent, LoadingCache cache)
			{
				return CreateInstance(GetAsset(path, cache), parent, cache);
			}

			public UnityEngine.Object CreateInstance(UnityEngine.Object asset, Transform parent, LoadingCache cache)
			{
				if (_disposed || asset == null)
				{
					return null;
				}

				UnityEngine.Object instance = parent != null ? UnityEngine.Object.Instantiate(asset, parent) : UnityEngine.Object.Instantiate(asset);
				// Recorded so that Dispose can destroy it.
				_instances.Add(instance);
				return instance;
			}

			public void LoadScenes(string[] sceneNames, LoadSceneMode mode)
			{
				if (sceneNames == null)
				{
					return;
				}

				for (int i = 0; i < sceneNames.Length; i++)
				{
					// Scenes load in array order, and only the first uses the given mode.
					SceneManager.LoadScene(sceneNames[i], i == 0 ? mode : LoadSceneMode.Additive);
				}
			}

			/// <summary>
			/// Loads the scenes one after another (the first in the given mode, the others added) on the resource
			/// loader's coroutines, then calls onDone.
			/// </summary>
			public void LoadScenesAsync(string[] sceneNames, int priority, LoadSceneMode mode, Action<bool> onDone)
			{
				ResourceLoader.Instance.StartCoroutine(LoadScenesRoutine(sceneNames, priority, mode, onDone));
			}

			IEnumerator LoadScenesRoutine(string[] sceneNames, int priority, LoadSceneMode mode, Action<bool> onDone)
			{
				bool success = sceneNames != null;
				if (success)
				{
					for (int i = 0; i < sceneNames.Length; i++)
					{
						AsyncOperation operation = SceneManager.LoadSceneAsync(sceneNames[i], i == 0 ? mode : LoadSceneMode.Additive);
						if (operation == null)
						{
							success = false;
							// A scene that fails to start does not stop the others; onDone just
							// gets false. An empty array reports true.
							continue;
						}
						operation.priority = priority;
						while (!operation.isDone)
						{
							yield return null;
						}
					}
				}

				if (onDone != null)
				{
					onDone(success);
				}
			}

			public void Dispose()
			{
				if (_disposed)
				{
					return;
				}
				_disposed = true;

				foreach (UnityEngine.Object instance in _instances)
				{
					if (instance != null)
					{
						UnityEngine.Object.Destroy(instance);
					}
				}
				_instances.Clear();
				// Only the references are dropped here; the assets themselves are not unloaded.
				_assets.Clear();
			}
		}
	}
}
