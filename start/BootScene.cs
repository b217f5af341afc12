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
			new[] { "GameLoader", "ServerSelector", "GameLoader" },
		};

		// The prefabs the boot loads from Resources, each with its components.
		private static readonly string[][] Prefabs =
		{
			new[] { "Shared/BentoObjects", "BentoObjectLocator" },
		};

		// Prefabs whose class is not the one their name names: the game's own sign-in screen (with its e-mail login)
		// stands on the prefab of Bento's, which BentoSocialUI pushes; nothing else names it. The team selections' character
		// element is a character list element.
		private static readonly Dictionary<string, string> PrefabClasses = new Dictionary<string, string>
		{
			{ "SocialWrapperLoginScreen", "BlackcombSocialWrapperLoginScreen" },
			{ "TeamSelectCharacterListElement", "CharacterListElement" },
		};

		// Serialized arrays and lists that the scene or a prefab fills, with as many parts as the code uses: the audio
		// manager cross-fades between two music sources; a list's menu has a button for each sort parameter (three at most);
		// a character's basic info has a star for each star level (five at most).
		private static readonly Dictionary<string, int> Filled = new Dictionary<string, int>
		{
			{ "AudioManager.musicAudioSourceList", 2 },
			{ "ScrollableListMenuWidget.sortingButtons", 3 },
			{ "PlayerBasicInfo.stars", 5 },
		};

		// Objects a prefab holds inactive until the code shows them: a character's inventory tabs (none shows at first).
		private static readonly HashSet<string> Inactive = new HashSet<string>
		{
			"InventoryCharacterPanel.characterStatsPanelGO", "InventoryCharacterPanel.skillsPanelGO", "InventoryCharacterPanel.talismanPanelGO", "InventoryCharacterPanel.costumePanelGO",
		};

		// Values a prefab sets otherwise than the script's default (Class.field, or Class.field.field for the part a field
		// holds): a scrollable list shows each of its elements (with no view size from a renderer, recycling them would show
		// none); the PvP rewards list holds the division rewards.
		private static readonly Dictionary<string, object> Values = new Dictionary<string, object>
		{
			{ "ScrollableList.recycleElements", false },
			{ "RewardsPanel.scrollableList.poolName", "UI_Pool" },
			{ "RewardsPanel.scrollableList.prefabName", "PvpRewardsListElement" },
		};

		// The children a script's object holds in its prefab (name, the class of the component it holds or "", and
		// "field=value" set on that component or ""); where the object shows states (a StateCollection), they are its
		// states, inactive until set: the PvP screen's tabs, the PvP lists' elements' states; a PvP team's slots, in the
		// party's order (three eddies, three allies); a PvP reward's item (its second child).
		private static readonly Dictionary<string, string[]> Children = new Dictionary<string, string[]>
		{
			{ "PvpScreen", new[] { "Matchup", "MatchupPanel", "", "Defense", "DefensePanel", "", "Ranking", "RankingPanel", "", "Rewards", "RewardsPanel", "" } },
			{ "PvpMatchupListElement", new[] { "active", "", "", "nobattles", "", "", "attacked", "", "" } },
			{ "PvpRankingListElement", new[] { "rank_mode_special", "", "", "rank_mode_normal", "", "" } },
			{ "PvpRewardsListElement", new[] { "highlighted", "", "" } },
			{ "PvpRewardViewElement", new[] { "Background", "", "", "ItemView", "ItemView", "" } },
			{ "PvpTeamView", new[] { "Eddie1", "PvpTeamSlot", "slotType=Eddie", "Eddie2", "PvpTeamSlot", "slotType=Eddie", "Eddie3", "PvpTeamSlot", "slotType=Eddie",
				"Ally1", "PvpTeamSlot", "", "Ally2", "PvpTeamSlot", "", "Ally3", "PvpTeamSlot", "" } },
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
			foreach (GameObject gameObject in loaded)
			{
				gameObject.SetActive(true);
			}
			// The reset's object outlives the scenes the game loads after this one, so that a reset can start from any of them.
			UnityEngine.Object.DontDestroyOnLoad(loaded.Find(o => o.GetComponent<DordaLia.DordaLiaReset>() != null));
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
			for (Type t = component.GetType(); t != null && t.Assembly == game; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int count;
					if (Filled.TryGetValue(t.Name + "." + field.Name, out count))
						Fill((System.Collections.IList)field.GetValue(component), component, field, count, depth);
					object set;
					if (Values.TryGetValue(t.Name + "." + field.Name, out set))
						field.SetValue(component, set);
					RagTagAttribute ragTag = field.GetCustomAttribute<RagTagAttribute>();
					if (field.IsInitOnly || !(ragTag != null || field.IsPublic || field.IsDefined(typeof(SerializeField), true)) || field.GetValue(component) != null)
						continue;
					Type type = field.FieldType;
					// A screen is the screen manager's to make, not a part of another's prefab.
					if (typeof(UIScreen).IsAssignableFrom(type))
						continue;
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
					foreach (KeyValuePair<string, object> preset in Values)
						if (value is Component && preset.Key.StartsWith(t.Name + "." + field.Name + "."))
							value.GetType().GetField(preset.Key.Substring(t.Name.Length + field.Name.Length + 2), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(value, preset.Value);
					if (value is GameObject && Inactive.Contains(t.Name + "." + field.Name))
						((GameObject)value).SetActive(false);
				}
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					foreach (RagTagButtonAttribute button in method.GetCustomAttributes<RagTagButtonAttribute>())
						Part(Child(component, button.Tag, true), typeof(UIButton), depth);
					foreach (RagTagEventAttribute trigger in method.GetCustomAttributes<RagTagEventAttribute>())
						Part(Child(component, trigger.Tag, true), trigger.ComponentType, depth);
				}
			}
			for (Type t = component.GetType(); t != null && t.Assembly == game; t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var args = new object[method.GetParameters().Length + 1];
					args[0] = component;
					Walk(method, args, (holder, type) =>
					{
						GameObject gameObject = holder is Component ? ((Component)holder).gameObject : holder as GameObject;
						return gameObject != null && Takeable(type) ? Part(gameObject, type, depth) : null;
					}, 0);
				}
			}
			AddChildren(component, component.GetType().Name, depth);
		}

		private static void AddChildren(Component holder, string key, int depth)
		{
			string[] children;
			if (Children.TryGetValue(key, out children))
				for (int i = 0; i < children.Length; i += 3)
				{
					GameObject child = Child(holder, children[i], false);
					StateCollection states = holder.GetComponent<StateCollection>();
					if (states != null)
					{
						child.SetActive(false);
						states.states.Add(child);
					}
					Component part = children[i + 1].Length > 0 ? Part(child, GameType(children[i + 1]), depth) : null;
					string[] set = children[i + 2].Split('=');
					if (set.Length == 2)
					{
						FieldInfo field = part.GetType().GetField(set[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
						field.SetValue(part, Enum.Parse(field.FieldType, set[1]));
					}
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

		// A delegate made in a method of the game: the object it calls and its method.
		private class Callback
		{
			public object Target;
			public MethodInfo Method;
		}

		// Stands for an instance that a pool spawns by name.
		private static readonly object Spawned = new object();

		private static readonly Dictionary<short, System.Reflection.Emit.OpCode> OpCodes = new Dictionary<short, System.Reflection.Emit.OpCode>();

		/// <summary>
		/// Follows what a method of the game does with the objects it is handed (args: this and its parameters, null where
		/// unknown) and those their fields refer to: each component it takes (GetComponent&lt;T&gt;(), GetComponentInChildren)
		/// from one of them, from a copy of one (Instantiate, NGUITools.AddChild) or from an instance a pool spawns by name
		/// goes to take (which hands back the part); a delegate it hands to another method of the game is followed into the
		/// call that invokes it. Branches are not taken: the code is read in its order, each value kept where it is stored.
		/// </summary>
		private static void Walk(MethodInfo method, object[] args, Func<object, Type, object> take, int depth)
		{
			MethodBody body = method.GetMethodBody();
			if (body == null || depth > 3)
				return;
			if (OpCodes.Count == 0)
				foreach (FieldInfo code in typeof(System.Reflection.Emit.OpCodes).GetFields())
				{
					var op = (System.Reflection.Emit.OpCode)code.GetValue(null);
					OpCodes[op.Value] = op;
				}
			byte[] il = body.GetILAsByteArray();
			var locals = new object[body.LocalVariables.Count];
			var stored = new Dictionary<FieldInfo, object>();
			var atBranch = new Dictionary<int, List<object>>();
			var stack = new List<object>();
			Func<object> pop = () =>
			{
				object top = stack.Count > 0 ? stack[stack.Count - 1] : null;
				if (stack.Count > 0)
					stack.RemoveAt(stack.Count - 1);
				return top;
			};
			for (int at = 0; at < il.Length;)
			{
				System.Reflection.Emit.OpCode op;
				if (!OpCodes.TryGetValue(il[at] == 0xFE ? (short)(0xFE00 | il[at + 1]) : il[at], out op))
					return;
				at += op.Size;
				int operand = op.OperandType == System.Reflection.Emit.OperandType.InlineNone ? 0
					: op.OperandType == System.Reflection.Emit.OperandType.ShortInlineBrTarget || op.OperandType == System.Reflection.Emit.OperandType.ShortInlineI || op.OperandType == System.Reflection.Emit.OperandType.ShortInlineVar ? 1
					: op.OperandType == System.Reflection.Emit.OperandType.InlineVar ? 2
					: op.OperandType == System.Reflection.Emit.OperandType.InlineI8 || op.OperandType == System.Reflection.Emit.OperandType.InlineR ? 8
					: op.OperandType == System.Reflection.Emit.OperandType.InlineSwitch ? 4 + 4 * BitConverter.ToInt32(il, at) : 4;
				int token = operand == 4 ? BitConverter.ToInt32(il, at) : operand == 2 ? BitConverter.ToUInt16(il, at) : operand == 1 ? il[at] : 0;
				int next = at + operand;
				string name = op.Name;
				int index = operand > 0 ? token : name[name.Length - 1] - '0';
				MemberInfo member = null;
				try
				{
					if (op.OperandType == System.Reflection.Emit.OperandType.InlineMethod)
						member = method.Module.ResolveMethod(token, method.DeclaringType.GetGenericArguments(), method.GetGenericArguments());
					else if (op.OperandType == System.Reflection.Emit.OperandType.InlineField)
						member = method.Module.ResolveField(token, method.DeclaringType.GetGenericArguments(), method.GetGenericArguments());
				}
				catch (ArgumentException)
				{
				}
				if (name.StartsWith("ldarg") && !name.StartsWith("ldarga"))
					stack.Add(index < args.Length ? args[index] : null);
				else if (name.StartsWith("ldloc") && !name.StartsWith("ldloca"))
					stack.Add(index < locals.Length ? locals[index] : null);
				else if (name.StartsWith("stloc") && index < locals.Length)
					locals[index] = pop();
				else if (name == "dup")
					stack.Add(stack.Count > 0 ? stack[stack.Count - 1] : null);
				else if (name == "castclass" || name == "isinst" || name == "nop")
				{
				}
				else if (name == "ldfld" && member is FieldInfo field)
				{
					object holder = pop();
					object value;
					stack.Add(stored.TryGetValue(field, out value) ? value : field.DeclaringType.IsInstanceOfType(holder) ? field.GetValue(holder) : null);
				}
				else if (name == "stfld" && member is FieldInfo storedField)
				{
					stored[storedField] = pop();
					pop();
				}
				else if (name == "ldftn" || name == "ldvirtftn")
				{
					if (name == "ldvirtftn")
						pop();
					stack.Add(new Callback { Method = member as MethodInfo });
				}
				else if (member is MethodBase called && (name == "call" || name == "callvirt" || name == "newobj"))
				{
					ParameterInfo[] parameters = called.GetParameters();
					var given = new object[parameters.Length + (called.IsStatic || name == "newobj" ? 0 : 1)];
					for (int i = given.Length - 1; i >= 0; i--)
						given[i] = pop();
					object result = null;
					MethodInfo calledMethod = called as MethodInfo;
					if (name == "newobj")
					{
						if (typeof(Delegate).IsAssignableFrom(called.DeclaringType) && given.Length == 2 && given[1] is Callback made)
							result = new Callback { Target = given[0], Method = made.Method };
					}
					else if ((called.Name == "GetComponent" || called.Name == "GetComponentInChildren") && calledMethod.IsGenericMethod && given.Length == 1)
					{
						Type type = calledMethod.GetGenericArguments()[0];
						Component component = given[0] as Component;
						GameObject gameObject = component != null ? component.gameObject : given[0] as GameObject;
						if (called.Name == "GetComponentInChildren" && gameObject != null)
							result = gameObject.GetComponentInChildren(type, true);
						result = result ?? take(given[0], type);
					}
					else if (called.Name == "get_gameObject" || called.Name == "get_transform")
						result = given[0] is Component ? (called.Name == "get_gameObject" ? ((Component)given[0]).gameObject : (object)((Component)given[0]).transform)
							: given[0] is GameObject ? (called.Name == "get_gameObject" ? given[0] : ((GameObject)given[0]).transform) : given[0] == Spawned ? Spawned : null;
					else if (called.Name == "Instantiate" && given.Length > 0)
						result = given[0];
					else if (called.Name == "AddChild" && called.IsStatic && parameters.Length == 2 && parameters[1].ParameterType == typeof(GameObject))
						result = given[1];
					else if (called.Name == "Spawn" && called.DeclaringType == typeof(PathologicalGames.SpawnPool) && parameters[0].ParameterType == typeof(string))
						result = Spawned;
					else if (called.Name == "Invoke" && typeof(Delegate).IsAssignableFrom(called.DeclaringType) && given[0] is Callback invoked && invoked.Method != null)
					{
						var passed = new object[invoked.Method.GetParameters().Length + (invoked.Method.IsStatic ? 0 : 1)];
						if (passed.Length > 0)
							passed[0] = invoked.Target;
						Array.Copy(given, 1, passed, passed.Length - (given.Length - 1), Math.Min(given.Length - 1, passed.Length));
						Walk(invoked.Method, passed, take, depth + 1);
					}
					else if (calledMethod != null && calledMethod.Module == method.Module && Array.Exists(given, g => g is Callback))
						Walk(calledMethod, given, take, depth + 1);
					if (name == "newobj" || (calledMethod != null && calledMethod.ReturnType != typeof(void)))
						stack.Add(result);
				}
				else
				{
					string pops = op.StackBehaviourPop.ToString(), pushes = op.StackBehaviourPush.ToString();
					for (int i = pops == "Pop0" || pops == "Varpop" ? 0 : pops.Split('_').Length; i > 0; i--)
						pop();
					for (int i = pushes == "Push0" || pushes == "Varpush" ? 0 : pushes.Split('_').Length; i > 0; i--)
						stack.Add(null);
				}
				if (op.FlowControl == System.Reflection.Emit.FlowControl.Branch || op.FlowControl == System.Reflection.Emit.FlowControl.Cond_Branch)
				{
					int target = next + (operand == 1 ? (sbyte)il[at] : operand == 4 ? token : 0);
					if (operand != 0 && op.OperandType != System.Reflection.Emit.OperandType.InlineSwitch && !atBranch.ContainsKey(target))
						atBranch[target] = new List<object>(stack);
				}
				if (op.FlowControl == System.Reflection.Emit.FlowControl.Branch || op.FlowControl == System.Reflection.Emit.FlowControl.Return || op.FlowControl == System.Reflection.Emit.FlowControl.Throw)
				{
					List<object> kept;
					stack = atBranch.TryGetValue(next, out kept) ? new List<object>(kept) : new List<object>();
				}
				at = next;
			}
		}

		private static bool Takeable(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters && !IsSingleton(type);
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
				if (type != typeof(GameObject))
					return null;
				GameObject plain = UnityEngine.StandIn.Assets.NewPrefab(name);
				AddChildren(plain.transform, name, 0);
				return plain;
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
			// A prefab whose script answers tagged buttons binds them when it wakes, as the game's list elements do (a screen
			// binds its own).
			if (Array.Exists(components, type => !typeof(UIScreen).IsAssignableFrom(type) && Array.Exists(type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
				method => method.IsDefined(typeof(RagTagButtonAttribute), true))) && gameObject.GetComponent<RagTagAssembler>() == null)
				gameObject.AddComponent<RagTagAssembler>();
			// A prefab's data context (UserDefContext...) shows its data in labels, one for each thing its label setter
			// (SetLabelFromUserDef...) shows.
			foreach (MonoBehaviour context in gameObject.GetComponents<MonoBehaviour>())
			{
				string data = context.GetType().Name;
				Type setter = data.EndsWith("Context") ? GameType("SetLabelFrom" + data.Substring(0, data.Length - "Context".Length)) : null;
				FieldInfo shown = setter == null ? null : Array.Find(setter.GetFields(), f => f.FieldType.IsEnum && f.DeclaringType == setter);
				if (shown != null)
					foreach (object value in Enum.GetValues(shown.FieldType))
					{
						GameObject label = Child(gameObject.transform, data.Substring(0, data.Length - "Context".Length) + "_" + value, false);
						label.AddComponent<UILabel>();
						shown.SetValue(Part(label, setter, 1), value);
					}
			}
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
