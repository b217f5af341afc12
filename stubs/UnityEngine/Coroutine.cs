// Stand-in for Unity's UnityEngine.Coroutine: a running IEnumerator, stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly IEnumerator root;
		object waitingOn;
		float resumeAt;
		int resumeFrame;
		internal bool endOfFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			root = routine;
			stack.Push(routine);
		}

		internal IEnumerator Root
		{
			get { return root; }
		}

		internal void Stop()
		{
			done = true;
			stack.Clear();
			StandIn.FrameLoop.Coroutines.Remove(this);
		}

		internal bool Ready()
		{
			if (done || endOfFrame)
				return false;
			if (waitingOn == null)
				return Time.frameCount >= resumeFrame;
			Coroutine c = waitingOn as Coroutine;
			if (c != null)
				return c.done;
			if (waitingOn is WaitForSeconds)
				return Time.time >= resumeAt;
			CustomYieldInstruction custom = waitingOn as CustomYieldInstruction;
			if (custom != null)
				return !custom.keepWaiting;
			AsyncOperation op = waitingOn as AsyncOperation;
			if (op != null)
				return op.isDone;
			return Time.frameCount >= resumeFrame;
		}

		// Runs the routine up to its next yield and records what it waits on.
		internal void Advance()
		{
			endOfFrame = false;
			waitingOn = null;
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					StandIn.FrameLoop.Report(e);
					Stop();
					return;
				}
				if (done)
					return;
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				Coroutine other = current as Coroutine;
				if (other != null && other.done)
					continue;
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null)
					resumeAt = Time.time + seconds.seconds;
				if (current is WaitForEndOfFrame)
				{
					endOfFrame = true;
					return;
				}
				if (current is YieldInstruction || current is CustomYieldInstruction)
					waitingOn = current;
				resumeFrame = Time.frameCount + 1;
				return;
			}
			if (stack.Count == 0)
			{
				done = true;
				StandIn.FrameLoop.Coroutines.Remove(this);
			}
		}
	}
}
