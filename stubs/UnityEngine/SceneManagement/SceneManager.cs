// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: records the loaded scenes and raises sceneLoaded; a scene's objects are what the host makes for it (Content). A Single load (next frame, as in Unity) destroys the root objects not kept by DontDestroyOnLoad.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		static readonly List<Scene> loaded = new List<Scene> { new Scene("") };
		static int pendingLoads;
		static string firstScene;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>The host's part of a scene load: makes the loaded scene's objects (before sceneLoaded, as Unity wakes them).</summary>
		public static UnityAction<Scene> Content;

		public static Scene GetActiveScene()
		{
			return loaded[0];
		}

		// Build index 0 is the scene the program started in (the first it loaded, else named ""); others are named "Scene" + index.
		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex == 0 ? firstScene ?? "" : "Scene" + sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			pendingLoads++;
			StandIn.FrameLoop.NextFrame(() => Load(sceneName, mode, null));
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			pendingLoads++;
			StandIn.FrameLoop.NextFrame(() => WaitForActivation(sceneName, mode, op));
			return op;
		}

		static void WaitForActivation(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			if (!op.allowSceneActivation)
			{
				op.MarkLoaded();
				StandIn.FrameLoop.NextFrame(() => WaitForActivation(sceneName, mode, op));
				return;
			}
			Load(sceneName, mode, op);
		}

		static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			pendingLoads--;
			firstScene = firstScene ?? sceneName;
			Scene scene = new Scene(sceneName);
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in StandIn.FrameLoop.SceneObjects.ToArray())
				{
					if (Object.Alive(go) && go.transform.parent == null && !go.dontDestroyOnLoad)
						go.DestroyNow();
				}
				loaded.Clear();
			}
			loaded.Add(scene);
			if (Content != null)
				Content(scene);
			if (op != null)
				op.Finish();
			if (sceneLoaded != null)
				sceneLoaded(scene, mode);
		}
	}
}
