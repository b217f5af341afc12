using System;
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
			new[] { "AudioManager", "AudioManager" },
			new[] { "BlackMultiplayer", "BlackMultiplayer" },
			new[] { "SkyNetManager", "GARLETOR.SkyNet.SkyNetManager" },
			new[] { "MatchClientManager", "MatchClientManager" },
			new[] { "APVPMatchManager", "APVPMatchManager" },
			new[] { "BlackcombTutorialManager", "BlackcombTutorialManager" },
			new[] { "BlackcombScreenManager", "BlackcombScreenManager" },
			new[] { "LandingScreen", "LandingScreen" },
			new[] { "GameLoader", "ServerSelector", "GameLoader" },
		};

		public static Type GameType(string name)
		{
			return Type.GetType(name + ", Assembly-CSharp");
		}

		/// <summary>Makes the scene's objects; false (with the missing names printed) where a class isn't built.</summary>
		public static bool Load()
		{
			bool complete = true;
			foreach (string[] sceneObject in SceneObjects)
			{
				GameObject gameObject = new GameObject(sceneObject[0]);
				for (int i = 1; i < sceneObject.Length; i++)
				{
					Type type = GameType(sceneObject[i]);
					if (type == null)
					{
						Debug.LogError("[start] the boot scene's " + sceneObject[i] + " is not built");
						complete = false;
						continue;
					}
					gameObject.AddComponent(type);
				}
			}
			return complete;
		}

		/// <summary>Runs frames until the landing screen is ready to start the game, a script fails, or maxFrames pass.</summary>
		public static bool Run(int maxFrames)
		{
			Type landingScreen = GameType("LandingScreen");
			return FrameLoop.RunUntil(() => FrameLoop.Exceptions.Count > 0 || IsLandingReady(landingScreen), maxFrames)
				&& FrameLoop.Exceptions.Count == 0;
		}

		private static bool IsLandingReady(Type landingScreen)
		{
			Type gameLoader = GameType("GameLoader");
			object complete = gameLoader != null ? gameLoader.GetField("isComplete").GetValue(null) : null;
			return complete is bool && (bool)complete && landingScreen != null;
		}
	}
}
