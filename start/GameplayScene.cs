using System;
using System.Collections.Generic;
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
			new[] { "InteractionManager", "InteractionManager" },
			new[] { "TimeShifter", "TimeShifter" },
			new[] { "VFXManager", "PathologicalGames.SpawnPool", "VFXManager" },
			new[] { "AutoplayManager", "AutoplayManager" },
			new[] { "TimeManager", "Game.UI.TimeManager" },
		};

		/// <summary>Makes each battle scene's objects as it loads; registers the battle screen's prefab.</summary>
		public static void Register()
		{
			SceneManager.Content = Make;
			// The battle screen's interaction visualisation, which it takes by the game's hidden name.
			UnityEngine.StandIn.Assets.Register(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 9415),
				() => BootScene.MakePrefab("InteractionVisualisation", typeof(InteractionVisualisation)));
			UnityEngine.StandIn.Assets.Register("GameplayScreen", () =>
			{
				// The special bars fill a sprite that pulses (a tween) once the bar is full.
				GameObject prefab = BootScene.MakePrefab("GameplayScreen", typeof(GameplayScreen));
				foreach (UIProgressBar bar in prefab.GetComponentsInChildren<UIProgressBar>(true))
				{
					GameObject foreground = new GameObject("Foreground");
					foreground.transform.SetParent(bar.transform, false);
					bar.foregroundWidget = foreground.AddComponent<UISprite>();
					foreground.AddComponent<TweenAlpha>().enabled = false;
				}
				return prefab;
			});
		}

		private static void Make(Scene scene)
		{
			if (scene.name != SceneIDs.GAMEPLAY_SCENE)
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
			// The scene's arena parts: the cameras (a main camera) and the agents' slots; each arena the quests' battles name.
			ScenarioManager scenario = (ScenarioManager)components.Find(c => c is ScenarioManager);
			scenario.camerasPrefab = BootScene.MakePrefab("Cameras", typeof(Lornetro.CameraManager));
			scenario.slotsPrefab = BootScene.MakePrefab("Slots", typeof(Lornetro.SlotsContainer));
			foreach (Lornetro.SimTunableObject battle in GameLoader.DataManager.GetAllTunableObjectsOfType(Lornetro.SimDataTypes.QuestBattle).Values)
			{
				string arena = ((Lornetro.SimQuestBattleDefinition)battle).battleArena;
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
				BootScene.Wire(component, 0);
			}
			foreach (GameObject gameObject in objects)
				gameObject.SetActive(true);
		}
	}
}
