using System;
using System.Reflection;
using TalviNia.Tags;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
	/// <summary>
	/// Does Unity's part of the boot: makes the boot scene's objects and runs the frame loop until the landing screen is
	/// ready or the boot fails.
	/// </summary>
	public static class BootScene
	{
		// The boot scene's objects, each with its components, in the order their Awake needs them.
		private static readonly string[][] SceneObjects =
		{
			new[] { "GARLETORNativeHelpers", "GARLETORNativeHelpers" },
			new[] { "AudioManager", "AudioManager" },
			new[] { "BlackMultiplayer", "BlackMultiplayer" },
			new[] { "SkyNetManager", "GARLETOR.SkyNet.SkyNetManager" },
			new[] { "MatchClientManager", "MatchClientManager" },
			new[] { "APVPMatchManager", "APVPMatchManager" },
			new[] { "BlackcombTutorialManager", "BlackcombTutorialManager" },
			new[] { "BlackcombScreenManager", "BlackcombScreenManager" },
			new[] { "ScreenManager", "ScreenManager" },
			// The landing screen waits, inactive, under the screen manager until the boot pushes it.
			new[] { "ScreenManager/" + Loading.InitialLoadScreen, "LandingScreen" },
			new[] { "GameLoader", "ServerSelector", "GameLoader" },
		};

		// The prefabs the boot loads from Resources, each with its components.
		private static readonly string[][] Prefabs =
		{
			new[] { "Shared/BentoObjects", "BentoObjectLocator" },
		};

		// The scene the game starts in, as BlackcombScreenManager names it.
		private const string BootSceneName = "InitialLoadBlackcomb";

		public static Type GameType(string name)
		{
			return Type.GetType(name + ", Assembly-CSharp");
		}

		/// <summary>Makes the scene's objects; false (with the missing names printed) where a class isn't built.</summary>
		public static bool Load()
		{
			bool complete = true;
			foreach (string[] prefab in Prefabs)
			{
				string[] components = prefab;
				UnityEngine.StandIn.Assets.Register(prefab[0], () => MakePrefab(components));
			}
			var loaded = new System.Collections.Generic.List<GameObject>();
			SceneManager.LoadScene(BootSceneName, LoadSceneMode.Single);
			FrameLoop.Step();
			foreach (string[] sceneObject in SceneObjects)
			{
				// As a scene loads: every object is made and set up first, then woken (Awake) in order.
				string[] path = sceneObject[0].Split('/');
				GameObject gameObject = new GameObject(path[path.Length - 1]);
				gameObject.SetActive(false);
				if (path.Length > 1)
					gameObject.transform.SetParent(loaded.Find(o => o.name == path[0]).transform, false);
				else
					loaded.Add(gameObject);
				for (int i = 1; i < sceneObject.Length; i++)
				{
					Type type = GameType(sceneObject[i]);
					if (type == null)
					{
						Debug.LogError("[start] the boot scene's " + sceneObject[i] + " is not built");
						complete = false;
						continue;
					}
					Wire(gameObject.AddComponent(type));
				}
			}
			foreach (GameObject gameObject in loaded)
			{
				gameObject.SetActive(true);
			}
			return complete;
		}

		/// <summary>
		/// Sets what the scene's file would set on a component: each serialized reference to an object or asset gets a
		/// child object holding that component, or a blank asset.
		/// </summary>
		private static void Wire(Component component)
		{
			for (Type t = component.GetType(); t != null && t.Assembly == component.GetType().Assembly; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					RagTagAttribute ragTag = field.GetCustomAttribute<RagTagAttribute>();
					if (field.IsInitOnly || !(ragTag != null || field.IsPublic || field.IsDefined(typeof(SerializeField), true)) || field.GetValue(component) != null)
						continue;
					Type type = field.FieldType;
					string name = ragTag != null ? ragTag.Tag : field.Name;
					object value = null;
					if (type == typeof(GameObject))
						value = Child(component, name, ragTag != null);
					else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
						value = Child(component, name, ragTag != null).AddComponent(type);
					else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
						value = Activator.CreateInstance(type);
					if (value != null)
						field.SetValue(component, value);
				}
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					foreach (RagTagButtonAttribute button in method.GetCustomAttributes<RagTagButtonAttribute>())
					{
						Child(component, button.Tag, true).AddComponent<UIButton>();
					}
				}
			}
		}

		// A prefab: an inactive object outside the scene, set up as its asset file would set it.
		private static GameObject MakePrefab(string[] prefab)
		{
			GameObject gameObject = new GameObject(prefab[0].Substring(prefab[0].LastIndexOf('/') + 1));
			gameObject.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			for (int i = 1; i < prefab.Length; i++)
			{
				Wire(gameObject.AddComponent(GameType(prefab[i])));
			}
			return gameObject;
		}

		private static GameObject Child(Component parent, string name, bool tagged)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			if (tagged)
				RagTag.Add(child, name);
			return child;
		}

		/// <summary>Runs frames until the landing screen is ready to start the game, a script fails, or maxFrames pass.</summary>
		public static bool Run(int maxFrames)
		{
			Type landingScreen = GameType("LandingScreen");
			return FrameLoop.RunUntil(() => FrameLoop.Exceptions.Count > 0 || IsLandingReady(landingScreen), maxFrames)
				&& FrameLoop.Exceptions.Count == 0;
		}

		// Ready when the landing screen shows its start button: the boot, login and start call are done.
		private static bool IsLandingReady(Type landingScreen)
		{
			LandingScreen screen = LandingScreen.Instance;
			GameObject startButton = screen != null
				? (GameObject)typeof(LandingScreen).GetField("startBtnGO", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen)
				: null;
			return GameLoader.isComplete && startButton != null && startButton.activeInHierarchy;
		}
	}
}
