using System;
using System.Collections.Generic;
using System.Reflection;
using TalviNia.Tags;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
	/// <summary>
	/// Does Unity's part of the boot: makes the boot scene's objects, answers for the project's prefabs and art (the asset
	/// hook), and runs the frame loop on the clock until the landing screen is ready or the boot fails.
	/// </summary>
	public static class BootScene
	{
		// The boot scene's objects, each with its components, in the order their Awake needs them.
		private static readonly string[][] SceneObjects =
		{
			new[] { "GARLETORNativeHelpers", "GARLETORNativeHelpers" },
			// The reset's own object carries a name that the reset keeps (the game's hidden name, not decoded).
			new[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 9887), "DordaLia.DordaLiaReset" },
			new[] { "AudioManager", "PathologicalGames.SpawnPool", "AudioManager" },
			new[] { "BlackMultiplayer", "BlackMultiplayer" },
			new[] { "SkyNetManager", "GARLETOR.SkyNet.SkyNetManager" },
			new[] { "MatchClientManager", "MatchClientManager" },
			new[] { "APVPMatchManager", "APVPMatchManager" },
			new[] { "BlackcombTutorialManager", "BlackcombTutorialManager" },
			new[] { "BlackcombScreenManager", "BlackcombScreenManager" },
			new[] { "ScreenManager", "ScreenManager" },
			// The landing screen waits, inactive, under the screen manager until the boot pushes it.
			new[] { "ScreenManager/" + Loading.InitialLoadScreen, "LandingScreen" },
			// The UI's event camera, which the debug console turns off while it is open.
			new[] { "ScreenManager/UICamera", "UnityEngine.Camera", "UICamera" },
			// The debug console: its handler, with the console device it takes from its object (closed), kept in a development
			// build only.
			new[] { "DebugConsole", "UnityEngine.Camera", "GARLETOR.DebugConsole.BlackDebugConsoleHandler" },
			new[] { "GameLoader", "ServerSelector", "GameLoader" },
		};

		// The prefabs the boot loads from Resources, each with its components.
		private static readonly string[][] Prefabs =
		{
			new[] { "Shared/BentoObjects", "BentoObjectLocator" },
		};

		// Prefabs whose class is not the one their name names: the game's own sign-in screen (with its e-mail login)
		// stands on the prefab of Bento's, which BentoSocialUI pushes; nothing else names it.
		private static readonly Dictionary<string, string> PrefabClasses = new Dictionary<string, string>
		{
			{ "SocialWrapperLoginScreen", "BlackcombSocialWrapperLoginScreen" },
		};

		// Serialized arrays and lists that the scene or a prefab fills, with as many parts as the code uses: the audio
		// manager cross-fades between two music sources; a list's menu has a button for each sort parameter (three at most).
		private static readonly Dictionary<string, int> Filled = new Dictionary<string, int>
		{
			{ "AudioManager.musicAudioSourceList", 2 },
			{ "ScrollableListMenuWidget.sortingButtons", 3 },
		};

		// The audio manager's table of the screens' music (its prefab's list): the landing screen's first; the clips are blank
		// placeholders of those names in the music bundle's folder.
		private static readonly string[][] ScreenMusic =
		{
			new[] { Loading.InitialLoadScreen, "Music_Landing" },
			new[] { Loading.HomeScreen, "Music_Home" },
			new[] { "GachaScreen", "Music_Gacha" },
		};

		// The scene the game starts in, as BlackcombScreenManager names it.
		private const string BootSceneName = "InitialLoadBlackcomb";

		public static Type GameType(string name)
		{
			return Type.GetType(name + ", Assembly-CSharp") ?? Type.GetType(name + ", Stubs");
		}

		/// <summary>Makes the scene's objects; false (with the missing names printed) where a class isn't built.</summary>
		public static bool Load()
		{
			foreach (string[] prefab in Prefabs)
			{
				string[] components = prefab;
				UnityEngine.StandIn.Assets.Register(prefab[0], () => MakePrefab(components[0], Array.ConvertAll(components[1..], GameType)));
			}
			UnityEngine.StandIn.Assets.Unlisted = Unlisted;
			foreach (string[] music in ScreenMusic)
			{
				string clip = music[1];
				UnityEngine.StandIn.Assets.Register("Music_PerFile_AssetBundle/" + clip, () => new AudioClip { name = clip, length = 180f });
			}
			SceneManager.LoadScene(BootSceneName, LoadSceneMode.Single);
			FrameLoop.Step();
			bool complete = MakeSceneObjects();
			// The game loads its first scene (build index 0) again to start over (DordaLiaReset): its objects are made again.
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == BootSceneName)
					MakeSceneObjects();
			};
			return complete;
		}

		private static bool MakeSceneObjects()
		{
			bool complete = true;
			var loaded = new System.Collections.Generic.List<GameObject>();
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
					Wire(gameObject.AddComponent(type), 0);
				}
			}
			var table = (System.Collections.IList)typeof(AudioManager).GetField("screenMusic", BindingFlags.Instance | BindingFlags.NonPublic)
				.GetValue(loaded.Find(o => o.name == "AudioManager").GetComponent<AudioManager>());
			Type info = table.GetType().GetGenericArguments()[0];
			foreach (string[] music in ScreenMusic)
			{
				object entry = Activator.CreateInstance(info);
				info.GetField("screenName").SetValue(entry, music[0]);
				info.GetField("musicClip").SetValue(entry, music[1]);
				info.GetField("initial").SetValue(entry, table.Count == 0);
				info.GetField("fadeTime").SetValue(entry, 1f);
				table.Add(entry);
			}
			foreach (GameObject gameObject in loaded)
			{
				gameObject.SetActive(true);
			}
			// The reset's object, the screen manager and the debug console outlive the scenes the game loads after this one: a
			// reset can start from any of them, the screens of every scene go on the one stack whose pushes the audio manager
			// and analytics follow, and the console is there in every scene.
			foreach (GameObject kept in loaded.FindAll(o => o.GetComponent<DordaLia.DordaLiaReset>() != null || o.GetComponent<ScreenManager>() != null
				|| o.GetComponent<GARLETOR.DebugConsole.GARLETORDebugConsoleDevice>() != null))
				UnityEngine.Object.DontDestroyOnLoad(kept);
			return complete;
		}

		/// <summary>
		/// Sets what the scene's or prefab's file would set on a component of the game: its object holds the components
		/// the script takes from it; each [RagTag] field, button and event gets its tagged child, each other serialized
		/// reference a child object (a prefab asset where the field names a prefab) holding that component, set up the same
		/// way a few levels down, or a blank asset. Managers (singletons) live in the scene, out of a prefab's reach.
		/// </summary>
		private static void Wire(Component component, int depth)
		{
			Assembly game = typeof(GameLoader).Assembly;
			var parts = new List<KeyValuePair<FieldInfo, Type>>();
			for (Type t = component.GetType(); t != null && t.Assembly == game; t = t.BaseType)
			{
				parts.AddRange(PartsTaken(t));
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int count;
					if (Filled.TryGetValue(t.Name + "." + field.Name, out count))
						Fill((System.Collections.IList)field.GetValue(component), component, field, count, depth);
					RagTagAttribute ragTag = field.GetCustomAttribute<RagTagAttribute>();
					if (field.IsInitOnly || !(ragTag != null || field.IsPublic || field.IsDefined(typeof(SerializeField), true)) || field.GetValue(component) != null)
						continue;
					Type type = field.FieldType;
					// A reference named a prefab points at a prefab asset, not at a child.
					bool prefab = ragTag == null && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
					string name = ragTag != null ? ragTag.Tag : field.Name;
					object value = null;
					if (type == typeof(GameObject))
						value = prefab ? UnityEngine.StandIn.Assets.NewPrefab(name) : Child(component, name, ragTag != null);
					else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !IsSingleton(type))
						value = Part(prefab ? UnityEngine.StandIn.Assets.NewPrefab(name) : Child(component, name, ragTag != null), type, depth);
					else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
						value = Activator.CreateInstance(type);
					if (value != null)
						field.SetValue(component, value);
				}
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					foreach (RagTagButtonAttribute button in method.GetCustomAttributes<RagTagButtonAttribute>())
						Part(Child(component, button.Tag, true), typeof(UIButton), depth);
					foreach (RagTagEventAttribute trigger in method.GetCustomAttributes<RagTagEventAttribute>())
						Part(Child(component, trigger.Tag, true), trigger.ComponentType, depth);
				}
			}
			foreach (KeyValuePair<FieldInfo, Type> part in parts)
			{
				Type type = part.Value;
				object holder = part.Key == null ? component : part.Key.DeclaringType.IsInstanceOfType(component) ? part.Key.GetValue(component) : null;
				GameObject gameObject = holder is Component ? ((Component)holder).gameObject : holder as GameObject;
				if (gameObject != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters && !IsSingleton(type))
					Part(gameObject, type, depth);
			}
		}

		// Fills a serialized array or list with that many children, each holding its element's component.
		private static void Fill(System.Collections.IList list, Component component, FieldInfo field, int count, int depth)
		{
			Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];
			if (list.IsFixedSize)
				field.SetValue(component, list = Array.CreateInstance(element, count));
			for (int i = 0; i < count; i++)
			{
				GameObject child = Child(component, field.Name + i, false);
				object part = element == typeof(GameObject) ? child : Part(child, element, depth);
				if (list.IsFixedSize)
					list[i] = part;
				else
					list.Add(part);
			}
		}

		// The components a script of the game takes (GetComponent<T>()) from its own object (no field), from the object a
		// field of its refers to, or from a copy of it (Instantiate): the prefab's objects hold them.
		private static IEnumerable<KeyValuePair<FieldInfo, Type>> PartsTaken(Type type)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				byte[] il = method.GetMethodBody()?.GetILAsByteArray() ?? new byte[0];
				var copies = new Dictionary<int, FieldInfo>();
				for (int i = 1; i + 4 < il.Length; i++)
				{
					MethodBase called = Called(method, il, i);
					// this.field, maybe then .gameObject, or a local (ldloc) holding a copy of this.field.
					int at = i >= 6 && Called(method, il, i - 5) is MethodInfo get && get.Name == "get_gameObject" ? i - 5 : i;
					FieldInfo field = at >= 6 && il[at - 6] == 0x02 && il[at - 5] == 0x7B ? Field(method, BitConverter.ToInt32(il, at - 4)) : null;
					if (called != null && called.Name == "Instantiate" && field != null && at == i)
					{
						// stloc (maybe after a cast) keeps the copy.
						int next = i + 5 < il.Length && (il[i + 5] == 0x74 || il[i + 5] == 0x75) ? i + 10 : i + 5;
						int local = next + 1 >= il.Length ? -1 : il[next] == 0x13 ? il[next + 1] : il[next] >= 0x0A && il[next] <= 0x0D ? il[next] - 0x0A : -1;
						if (local >= 0)
							copies[local] = field;
					}
					if (called == null || called.Name != "GetComponent" || !called.IsGenericMethod)
						continue;
					int loaded = at >= 2 && il[at - 2] == 0x11 ? il[at - 1] : il[at - 1] >= 0x06 && il[at - 1] <= 0x09 ? il[at - 1] - 0x06 : -1;
					FieldInfo copied;
					if (field == null && loaded >= 0 && copies.TryGetValue(loaded, out copied))
						field = copied;
					if (il[at - 1] == 0x02 || field != null)
						yield return new KeyValuePair<FieldInfo, Type>(field, called.GetGenericArguments()[0]);
				}
			}
		}

		private static FieldInfo Field(MethodInfo method, int token)
		{
			try
			{
				return method.Module.ResolveField(token, method.DeclaringType.GetGenericArguments(), method.GetGenericArguments());
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		// The method a call instruction at that offset calls; null where it is none.
		private static MethodBase Called(MethodInfo method, byte[] il, int at)
		{
			if (il[at] != 0x28 && il[at] != 0x6F)
				return null;
			try
			{
				return method.Module.ResolveMethod(BitConverter.ToInt32(il, at + 1), method.DeclaringType.GetGenericArguments(), method.GetGenericArguments());
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		// The child's component of that type (added and set up if it has none).
		private static Component Part(GameObject child, Type type, int depth)
		{
			Component part = child.GetComponent(type);
			if (part == null)
			{
				part = child.AddComponent(type);
				if (depth < 3)
					Wire(part, depth + 1);
			}
			return part;
		}

		private static bool IsSingleton(Type type)
		{
			for (; type != null; type = type.BaseType)
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Singleton<>))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The project's asset at a path that nothing lists: a prefab of the game's class that the path's last name names,
		/// set up as its file would set it; else art (a model, an effect, a texture, a sound) as a blank placeholder. Data
		/// (text assets, scriptable objects) is not made up.
		/// </summary>
		private static UnityEngine.Object Unlisted(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				string className;
				Type component = GameType(PrefabClasses.TryGetValue(name, out className) ? className : name);
				if (component != null && typeof(MonoBehaviour).IsAssignableFrom(component) && !component.IsAbstract)
					return MakePrefab(name, component);
				return type == typeof(GameObject) ? UnityEngine.StandIn.Assets.NewPrefab(name) : null;
			}
			if (typeof(TextAsset).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
				return null;
			var blank = (UnityEngine.Object)Activator.CreateInstance(type);
			blank.name = name;
			return blank;
		}

		// A prefab: an object outside the scene, set up as its asset file would set it.
		private static GameObject MakePrefab(string path, params Type[] components)
		{
			GameObject gameObject = UnityEngine.StandIn.Assets.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
			foreach (Type type in components)
				Wire(gameObject.AddComponent(type), 0);
			return gameObject;
		}

		// The component's child of that name (made if it has none), tagged with it where a tag finds it.
		private static GameObject Child(Component parent, string name, bool tagged)
		{
			Transform found = parent.transform.Find(name);
			GameObject child = found != null ? found.gameObject : new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			if (tagged && child.GetComponent<RagTag>() == null)
				RagTag.Add(child, name);
			return child;
		}

		// Frames keep to the clock, as on a device: downloads and calls run on their own threads meanwhile.
		private static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
		private static int frames;

		/// <summary>Runs one frame once its time on the clock has come.</summary>
		public static void Frame()
		{
			clock.Start();
			int ahead = (int)(++frames * FrameLoop.FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0)
				System.Threading.Thread.Sleep(ahead);
			FrameLoop.Step();
		}

		/// <summary>Runs frames until the landing screen is ready to start the game, a script fails, or maxFrames pass.</summary>
		public static bool Run(int maxFrames)
		{
			Type landingScreen = GameType("LandingScreen");
			for (int i = 0; i < maxFrames && !FrameLoop.QuitRequested; i++)
			{
				if (FrameLoop.Exceptions.Count > 0 || IsLandingReady(landingScreen))
					break;
				Frame();
			}
			return IsLandingReady(landingScreen) && FrameLoop.Exceptions.Count == 0;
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
