// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: records the loaded scene and raises its events; scenes have no content here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		static readonly List<Scene> loaded = new List<Scene> { new Scene("Boot", 0) };
		static readonly List<string> buildScenes = new List<string>();

		static int pendingLoads;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityAction<Scene> sceneUnloaded;

		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static bool Loading
		{
			get { return pendingLoads > 0; }
		}

		public static Scene GetActiveScene()
		{
			return loaded[loaded.Count - 1];
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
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

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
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

		static string NameOf(int buildIndex)
		{
			return buildIndex >= 0 && buildIndex < buildScenes.Count ? buildScenes[buildIndex] : "Scene" + buildIndex;
		}

		static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			pendingLoads--;
			Scene scene = new Scene(sceneName, buildScenes.IndexOf(sceneName));
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in StandIn.FrameLoop.SceneObjects.ToArray())
				{
					if (Object.Alive(go) && go.transform.parent == null && !go.dontDestroyOnLoad)
						go.DestroyNow();
				}
				Scene[] old = loaded.ToArray();
				loaded.Clear();
				foreach (Scene s in old)
				{
					if (sceneUnloaded != null)
						sceneUnloaded(s);
				}
				Time.LevelLoaded();
			}
			Scene previous = loaded.Count > 0 ? GetActiveScene() : default(Scene);
			loaded.Add(scene);
			if (op != null)
				op.Finish();
			if (sceneLoaded != null)
				sceneLoaded(scene, mode);
			if (mode == LoadSceneMode.Single && activeSceneChanged != null)
				activeSceneChanged(previous, scene);
		}
	}
}
