// Part of the Unity stand-in (no Unity counterpart): the frame loop a start program or a test runs in place of the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
	public static class FrameLoop
	{
		internal static readonly Registry<GameObject> SceneObjects = new Registry<GameObject>();
		internal static readonly Registry<MonoBehaviour> Behaviours = new Registry<MonoBehaviour>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<Timer> Timers = new List<Timer>();
		internal static readonly List<Object> PendingDestroy = new List<Object>();
		static readonly List<Action> pendingActions = new List<Action>();

		/// <summary>Seconds of game time per frame.</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Exceptions thrown by scripts (logged as Unity does, and kept here).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>When true, a script's exception is thrown out of Step instead of only logged.</summary>
		public static bool ThrowExceptions;

		internal sealed class Timer
		{
			public float at;
			public float repeat;
			public MonoBehaviour owner;
			public string methodName;
			public Action action;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
			if (ThrowExceptions)
				throw new InvalidOperationException("Script exception: " + e.Message, e);
		}

		internal static void AddTimer(MonoBehaviour owner, string methodName, float time, float repeat)
		{
			Timers.Add(new Timer { at = Time.time + time, repeat = repeat, owner = owner, methodName = methodName });
		}

		internal static void After(float seconds, Action action)
		{
			Timers.Add(new Timer { at = Time.time + seconds, repeat = -1f, action = action });
		}

		/// <summary>Runs an action at the start of the next frame.</summary>
		public static void NextFrame(Action action)
		{
			pendingActions.Add(action);
		}

		/// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, deferred Destroy.</summary>
		public static void Step()
		{
			Time.Advance(FrameTime);

			Action[] actions = pendingActions.ToArray();
			pendingActions.Clear();
			foreach (Action a in actions)
				a();

			RunTimers();

			MonoBehaviour[] list = Behaviours.ToArray();
			foreach (MonoBehaviour b in list)
			{
				if (!b.started && b.awoken && b.isActiveAndEnabled)
				{
					b.started = true;
					Messages.Call(b, "Start");
				}
			}
			Each(list, "FixedUpdate");
			Each(list, "Update");

			foreach (Coroutine c in Coroutines.ToArray())
			{
				if (c.Ready())
					c.Advance();
			}

			Each(list, "LateUpdate");
			GUI.Drawn.Clear();
			Each(list, "OnGUI");

			foreach (Coroutine c in Coroutines.ToArray())
			{
				if (c.endOfFrame)
					c.Advance();
			}

			DestroyPending();

			if (QuitRequested)
				Quit();
		}

		static void Each(MonoBehaviour[] list, string message)
		{
			foreach (MonoBehaviour b in list)
			{
				if (b.started && b.isActiveAndEnabled)
					Messages.Call(b, message);
			}
		}

		static void RunTimers()
		{
			foreach (Timer t in Timers.ToArray())
			{
				if (t.at > Time.time || !Timers.Contains(t))
					continue;
				if (t.repeat > 0f)
					t.at += t.repeat;
				else
					Timers.Remove(t);
				if (t.action != null)
				{
					t.action();
				}
				else if (Object.Alive(t.owner))
				{
					if (t.owner.isActiveAndEnabled || t.repeat <= 0f)
						Messages.Invoke(t.owner, t.methodName);
				}
				else
				{
					Timers.Remove(t);
				}
			}
		}

		internal static void DestroyPending()
		{
			while (PendingDestroy.Count > 0)
			{
				Object[] list = PendingDestroy.ToArray();
				PendingDestroy.Clear();
				foreach (Object o in list)
					o.DestroyNow();
			}
		}

		/// <summary>Runs n frames.</summary>
		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++)
				Step();
		}

		/// <summary>Runs frames until the condition holds (checked before each frame); false if maxFrames ran out first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !QuitRequested; i++)
			{
				if (condition())
					return true;
				Step();
			}
			return condition();
		}

		/// <summary>Sends OnApplicationPause to every live script.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Behaviours.ToArray())
			{
				if (b.isActiveAndEnabled)
					Messages.Send(b, "OnApplicationPause", paused);
			}
		}

		/// <summary>True once Application.Quit was called (the frame in progress ends, then Quit() runs) or Quit() ran.</summary>
		public static bool QuitRequested { get; internal set; }

		static bool quitDone;

		/// <summary>Sends OnApplicationQuit to every live script and destroys every object; the loop runs no more frames.</summary>
		public static void Quit()
		{
			QuitRequested = true;
			if (quitDone)
				return;
			quitDone = true;
			foreach (MonoBehaviour b in Behaviours.ToArray())
			{
				if (b.isActiveAndEnabled)
					Messages.Call(b, "OnApplicationQuit");
			}
			PlayerPrefs.SaveOnQuit();
			DestroyAll();
		}

		static void DestroyAll()
		{
			foreach (GameObject go in SceneObjects.ToArray())
			{
				if (go.transform.parent == null)
					go.DestroyNow();
			}
			foreach (Object o in Object.Live.ToArray())
				o.DestroyNow();
		}

		/// <summary>Destroys every object and puts time and the loop back to their start (for tests).</summary>
		public static void Reset()
		{
			DestroyAll();
			SceneObjects.Clear();
			Behaviours.Clear();
			Coroutines.Clear();
			Timers.Clear();
			PendingDestroy.Clear();
			pendingActions.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			quitDone = false;
			Time.Restart();
		}
	}
}
