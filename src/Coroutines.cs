using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small coroutines to start with StartCoroutine: call an action later, or once a condition holds.
/// </summary>
public static class Coroutines
{
	/// <summary>
	/// Calls the action after the given seconds of game time.
	/// </summary>
	public static IEnumerator Delay(float seconds, Action action)
	{
		if (seconds > 0f)
		{
			yield return new WaitForSeconds(seconds);
		}
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Calls the action after the given seconds of real time, whatever the time scale.
	/// </summary>
	public static IEnumerator DelayTimeIndependent(float seconds, Action action)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
		if (action != null)
		{
			action();
		}
	}

	public static IEnumerator DelayFrames(int frames, Action action)
	{
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		if (action != null)
		{
			action();
		}
	}

	public static IEnumerator DelayOneFrame(Action action)
	{
		return DelayFrames(1, action);
	}

	/// <summary>
	/// Waits until the condition holds, then the given seconds more, and calls the action.
	/// </summary>
	public static IEnumerator WaitForCondition(Func<bool> condition, Action action, float delayAfter = 0f)
	{
		while (condition != null && !condition())
		{
			yield return null;
		}
		if (delayAfter > 0f)
		{
			yield return new WaitForSeconds(delayAfter);
		}
		if (action != null)
		{
			action();
		}
	}
}
