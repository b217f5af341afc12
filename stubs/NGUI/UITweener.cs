// Stand-in for NGUI's UITweener: steps a value from its start to its end over `duration` seconds on the frame loop, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public static UITweener current;

	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool mStarted = false;
	private float mDelayLeft = 0f;
	private float mDuration = 0f;
	private float mAmountPerDelta = 1000f;
	private float mFactor = 0f;

	private float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	/// <summary>
	/// Plays once, on a straight line, on scaled Time.deltaTime; NGUI's loop and ping-pong styles,
	/// easing curve and ignoreTimeScale are absent.
	/// </summary>
	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		else if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
		}
		if (mDelayLeft > 0f)
		{
			return;
		}
		mFactor += amountPerDelta * delta;
		bool finished = duration == 0f || (mFactor > 1f && mAmountPerDelta > 0f) || (mFactor < 0f && mAmountPerDelta < 0f);
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor, finished);
		if (finished)
		{
			enabled = false;
			if (current == null)
			{
				current = this;
				try
				{
					EventDelegate.Execute(onFinished);
				}
				finally
				{
					current = null;
				}
			}
		}
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void AddOnFinished(EventDelegate del)
	{
		if (del != null && !onFinished.Contains(del))
		{
			onFinished.Add(del);
		}
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
		{
			mAmountPerDelta = -mAmountPerDelta;
		}
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		OnUpdate(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static void ResetStaticVariables()
	{
		current = null;
	}
}
