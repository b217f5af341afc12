// Stand-in for NGUI's UIToggle: an on/off control that runs its onChange list when its value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool mIsActive = false;

	public bool value
	{
		get { return mIsActive; }
		set { Set(value); }
	}

	protected virtual void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}

	private void Set(bool state)
	{
		if (mIsActive == state)
		{
			return;
		}
		mIsActive = state;
		if (current == null)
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

	public static void ResetStaticVariables()
	{
		current = null;
	}
}
