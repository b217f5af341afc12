// Stand-in for NGUI's UIProgressBar: a value from 0 to 1 (in steps if set) that runs its onChange list when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public int numberOfSteps = 0;

	protected float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1)
			{
				return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val)
			{
				return;
			}
			float before = this.value;
			mValue = val;
			if (before != this.value)
			{
				ForceUpdate();
				if (current == null && enabled)
				{
					current = this;
					try
					{
						EventDelegate.Execute(onChange);
					}
					finally
					{
						current = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only a sprite foreground gets a fill amount; unlike NGUI, this never moves the thumb or
	/// resizes any other foreground.
	/// </summary>
	protected void ForceUpdate()
	{
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		if (sprite != null)
		{
			sprite.fillAmount = value;
		}
	}

	public static void ResetStaticVariables()
	{
		current = null;
	}
}
