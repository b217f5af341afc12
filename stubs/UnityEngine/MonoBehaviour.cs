// Stand-in for Unity's UnityEngine.MonoBehaviour: a script whose messages (Awake, Start, Update ...) the frame loop calls by name.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public MonoBehaviour()
		{
			StandIn.FrameLoop.Behaviours.Add(this);
		}

		internal override void OnAwake()
		{
			StandIn.Messages.Call(this, "Awake");
		}

		internal override void OnEnabled()
		{
			StandIn.Messages.Call(this, "OnEnable");
		}

		internal override void OnDisabled(bool objectInactive)
		{
			StandIn.Messages.Call(this, "OnDisable");
			if (objectInactive)
				StopAllCoroutines();
		}

		internal override void OnDestroyed()
		{
			StopAllCoroutines();
			CancelInvoke();
			StandIn.Messages.Call(this, "OnDestroy");
		}

		internal override void DestroyNow()
		{
			base.DestroyNow();
			StopAllCoroutines();
			CancelInvoke();
			StandIn.FrameLoop.Behaviours.Remove(this);
		}

		internal override void AfterClone(Object source)
		{
			base.AfterClone(source);
			started = false;
			StandIn.FrameLoop.Behaviours.Add(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = value == null ? StandIn.Messages.Invoke(this, methodName) : StandIn.Messages.Invoke(this, methodName, value);
			IEnumerator routine = result as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (owner == null || !owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			StandIn.FrameLoop.Coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
				routine.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in StandIn.FrameLoop.Coroutines.ToArray())
			{
				if (c.owner == this && c.Root == routine)
					c.Stop();
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in StandIn.FrameLoop.Coroutines.ToArray())
			{
				if (c.owner == this && c.methodName == methodName)
					c.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in StandIn.FrameLoop.Coroutines.ToArray())
			{
				if (c.owner == this)
					c.Stop();
			}
		}

		public void Invoke(string methodName, float time)
		{
			StandIn.FrameLoop.AddTimer(this, methodName, time, -1f);
		}

		public void CancelInvoke()
		{
			StandIn.FrameLoop.Timers.RemoveAll(t => t.owner == this);
		}

		public void CancelInvoke(string methodName)
		{
			StandIn.FrameLoop.Timers.RemoveAll(t => t.owner == this && t.methodName == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return StandIn.FrameLoop.Timers.Any(t => t.owner == this && t.methodName == methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
