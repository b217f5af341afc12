using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
	/// <summary>
	/// Does Unity's part of loading the battle's scene (SceneIDs.GAMEPLAY_SCENE): makes its objects, the managers that
	/// GameplayServiceLocatorHelper finds in it, each set up as the scene's file would set it (a field that refers to a
	/// component of the scene's objects refers to that object's), then wakes them.
	/// </summary>
	public static class GameplayScene
	{
		private static readonly string[][] SceneObjects =
		{
			new[] { "Gameplay", "GameplayServiceLocatorHelper", "GameplayInitializationManager" },
			new[] { "VisualManager", "VisualManager" },
			new[] { "ScenarioManager", "ScenarioManager" },
			new[] { "BlackUnitySim", "BlackUnitySim" },
			new[] { "GameplayInputManager", "GameplayInputManager", "TargetPicker" },
			new[] { "InteractionManager", "InteractionManager", "InteractionHintSystem" },
			new[] { "TimeShifter", "TimeShifter" },
			new[] { "VFXManager", "PathologicalGames.SpawnPool", "VFXManager" },
			new[] { "AutoplayManager", "AutoplayManager" },
			new[] { "TimeManager", "Game.UI.TimeManager" },
		};

		/// <summary>Makes each battle scene's objects as it loads; registers the battle screen's prefab.</summary>
		public static void Register()
		{
			SceneManager.Content = Make;
			// The battle's end and results go on as the player taps them: a button of each screen's prefab sends it its message
			// (the killed screen's revive button is its retry button).
			foreach (string[] screen in new[] { new[] { "GameRewardsScreen", "Progress_Btn", "Progress" }, new[] { "BoxReceivedScreen", "Proceed_Btn", "Proceed" },
				new[] { "GameKilledScreen", "Revive_Btn", "OnReviveClicked", "Exit_Btn", "OnExitClicked" } })
			{
				UnityEngine.StandIn.Assets.Register(screen[0], () =>
				{
					GameObject prefab = BootScene.MakePrefab(screen[0], BootScene.GameType(screen[0]));
					for (int i = 1; i < screen.Length; i += 2)
					{
						Transform retry = screen[i] == "Revive_Btn" ? prefab.transform.Find("retryButton") : null;
						GameObject button = retry != null ? retry.gameObject : new GameObject();
						button.name = screen[i];
						button.transform.SetParent(prefab.transform, false);
						if (button.GetComponent<UIButton>() == null)
							button.AddComponent<UIButton>();
						UIButtonMessage message = button.AddComponent<UIButtonMessage>();
						message.target = prefab;
						message.functionName = screen[i + 1];
					}
					return prefab;
				});
			}
			Func<string, Type, UnityEngine.Object> unlisted = UnityEngine.StandIn.Assets.Unlisted;
			UnityEngine.StandIn.Assets.Unlisted = (path, type) => path.StartsWith(ScriptableObjects) ? ScriptableObjectAsset(path) : unlisted(path, type);
			// The battle screen's interaction visualisation, which it takes by the game's hidden name.
			UnityEngine.StandIn.Assets.Register(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 9415),
				() => BootScene.MakePrefab("InteractionVisualisation", typeof(InteractionVisualisation)));
			UnityEngine.StandIn.Assets.Register("GameplayScreen", () =>
			{
				// The special bars fill a sprite that pulses (a tween) once the bar is full.
				GameObject prefab = BootScene.MakePrefab("GameplayScreen", typeof(GameplayScreen));
				foreach (UIProgressBar bar in prefab.GetComponentsInChildren<UIProgressBar>(true))
					bar.foregroundWidget.gameObject.AddComponent<TweenAlpha>().enabled = false;
				// Each agent's info panel (health bar) is the default world panel.
				InfoPanelController infoPanels = prefab.GetComponent<GameplayScreen>().InfoPanelController;
				var panels = (List<InfoPanelController.PanelDef>)typeof(InfoPanelController).GetField("panelDefinitions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(infoPanels);
				panels.Add(new InfoPanelController.PanelDef { panelPrefab = BootScene.MakePrefab("AgentInfoPanelWorld", typeof(AgentInfoPanelWorld)) });
				// The battle's kickers: labels that rise and fade (the damage's counts up to its value).
				TextKickers kickers = prefab.GetComponentInChildren<TextKickers>(true);
				if (kickers == null)
				{
					GameObject holder = new GameObject("Kickers");
					holder.transform.SetParent(prefab.transform, false);
					BootScene.Wire(kickers = holder.AddComponent<TextKickers>(), 0);
				}
				foreach (FieldInfo field in typeof(TextKickers).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
				{
					if (field.FieldType == typeof(Transform) && field.Name.EndsWith("Prefab") || field.Name.Contains("Prefab_"))
						field.SetValue(kickers, Kicker(field.Name, field.Name == "damageLabelPrefab"));
				}
				// Each ability button shows its ability.
				foreach (BaseBattleHudButton button in prefab.GetComponentsInChildren<BaseBattleHudButton>(true))
				{
					if (button.GetComponentInChildren<AbilityView>(true) == null)
						BootScene.Wire(button.gameObject.AddComponent<AbilityView>(), 0);
				}
				// The screen fades in from black as the battle starts (FadeFromBlack).
				prefab.transform.Find("BackgroundFade").gameObject.AddComponent<TweenAlpha>().enabled = false;
				return prefab;
			});
		}

		// Where the game's asset manifest lists the scriptable objects that the data names.
		private const string ScriptableObjects = "Assets/ScriptableObjects/";

		/// <summary>
		/// A battle's scriptable object, blank art as the data names it: an ability's or effect's object of the class the
		/// data gives, holding its data and, for an interaction, its interaction's blank data (its timing's defaults); a
		/// character's object with a blank model, whose animator's own states are tagged idle as the game reads it (a
		/// trigger's state ends in them), and the default info panel (health bar).
		/// </summary>
		private static UnityEngine.Object ScriptableObjectAsset(string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (path.Contains("/Characters/"))
			{
				CharacterScriptableObject character = ScriptableObject.CreateInstance<CharacterScriptableObject>();
				character.name = name;
				character.agentInfoPanelType = AgentInfoPanelType.Default;
				character.modelPrefab = UnityEngine.StandIn.Assets.NewPrefab(name);
				character.modelPrefab.AddComponent<Animator>().runtimeAnimatorController = new AnimatorOverrideController { stateTag = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 9835) };
				character.modelPrefab.AddComponent<CharacterAnimator>();
				return character;
			}
			foreach (Lornetro.SimDataTypes type in new[] { Lornetro.SimDataTypes.Actions, Lornetro.SimDataTypes.Effects })
			{
				foreach (Lornetro.SimTunableObject tunable in GameLoader.DataManager.GetAllTunableObjectsOfType(type).Values)
				{
					if (tunable.tunableScriptableObject != name)
						continue;
					TunableScriptableObject asset = (TunableScriptableObject)ScriptableObject.CreateInstance(BootScene.GameType(tunable.scriptableObjectType));
					asset.name = name;
					asset.SetTunableObject(tunable);
					InteractionEventScriptableObject interaction = asset as InteractionEventScriptableObject;
					if (interaction != null)
						interaction.interactionData = (InteractionData)ScriptableObject.CreateInstance(InteractionManager.GetInteractionInfoFromEnumType(interaction.interactionType).dataType);
					return asset;
				}
			}
			return null;
		}

		// A kicker's prefab: a label that rises and fades; a damage kicker's label counts up to the one it shows.
		private static Transform Kicker(string name, bool counting)
		{
			GameObject kicker = UnityEngine.StandIn.Assets.NewPrefab(name);
			kicker.AddComponent<UILabel>();
			kicker.AddComponent<TweenPosition>();
			kicker.AddComponent<TweenAlpha>();
			if (counting)
			{
				GameObject count = new GameObject("Count");
				count.transform.SetParent(kicker.transform, false);
				count.AddComponent<UILabel>();
				count.AddComponent<BlackCountingLabel>().targetLabel = kicker.GetComponent<UILabel>();
			}
			return kicker.transform;
		}

		private static void Make(Scene scene)
		{
			// The battle's scene, the async PvP battle's and the real-time battle's (the game names them so).
			if (scene.name != SceneIDs.GAMEPLAY_SCENE && scene.name != GARLETORDebug.Concatenate("re", "leaseec", "hos") && scene.name != "ₛ₡₥ₜ₭₻₼")
				return;
			var objects = new List<GameObject>();
			var components = new List<Component>();
			foreach (string[] sceneObject in SceneObjects)
			{
				GameObject gameObject = new GameObject(sceneObject[0]);
				gameObject.SetActive(false);
				objects.Add(gameObject);
				for (int i = 1; i < sceneObject.Length; i++)
					components.Add(gameObject.AddComponent(BootScene.GameType(sceneObject[i])));
			}
			// The scene's arena parts: the cameras (a main camera) and the agents' slots; each arena the quests' battles and the PvP data name.
			ScenarioManager scenario = (ScenarioManager)components.Find(c => c is ScenarioManager);
			scenario.camerasPrefab = BootScene.MakePrefab("Cameras", typeof(Lornetro.CameraManager));
			scenario.camerasPrefab.GetComponent<Lornetro.CameraManager>().currentCamera.gameObject.AddComponent<Lornetro.CameraDefinition>();
			scenario.slotsPrefab = BootScene.MakePrefab("Slots", typeof(Lornetro.SlotsContainer));
			// The target picker's markers for the selected ally and enemy.
			Component picker = components.Find(c => c is TargetPicker);
			foreach (string marker in new[] { "selectedTargetAllyPrefab", "selectedTargetEnemyPrefab", "selectedXLTargetEnemyPrefab" })
				typeof(TargetPicker).GetField(marker).SetValue(picker, BootScene.MakePrefab(marker, typeof(SelectorIndicator)));
			// Each agent's interaction has its hint (a blank one for a single tap).
			((InteractionHintSystem)components.Find(c => c is InteractionHintSystem)).hintData = new[] { new InteractionHintData { interactionType = InteractionType.TAP_SINGLE } };
			// The screens sit under the UI's root.
			if (ScreenManager.Instance.GetComponent<UIRoot>() == null)
				ScreenManager.Instance.gameObject.AddComponent<UIRoot>();
			// A player's build: the interactions' debug timeline stays hidden.
			((InteractionManager)components.Find(c => c is InteractionManager)).showDebug = false;
			foreach (string arena in GameLoader.DataManager.GetAllTunableObjectsOfType(Lornetro.SimDataTypes.QuestBattle).Values.Select(b => ((Lornetro.SimQuestBattleDefinition)b).battleArena).Append(Lornetro.APVPVars.battleArena))
			{
				if (!string.IsNullOrEmpty(arena))
					UnityEngine.StandIn.Assets.Register(arena, () => BootScene.MakePrefab(arena, typeof(BattleArena), typeof(BlackShaderManager)));
			}
			foreach (Component component in components)
			{
				foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					Component linked = field.FieldType.IsAbstract || field.FieldType.Assembly != typeof(GameLoader).Assembly ? null : components.Find(c => field.FieldType.IsInstanceOfType(c) && c != component);
					if (linked != null && (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && field.GetValue(component) == null)
						field.SetValue(component, linked);
				}
				// The visual manager's slots are the arena's, set as the arena loads.
				if (!(component is VisualManager))
					BootScene.Wire(component, 0);
			}
			foreach (GameObject gameObject in objects)
				gameObject.SetActive(true);
		}
	}
}
