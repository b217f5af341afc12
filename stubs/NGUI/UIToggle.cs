// Stand-in for NGUI's UIToggle: an on/off control that runs its onChange list when its value changes; of a group, one is
// on at a time (turning one on turns the others off, and the one on stays on unless the group can have none).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public int group = 0;

	public bool optionCanBeNone = false;

	private bool mIsActive = false;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (group == 0 || value || optionCanBeNone)
			{
				Set(value);
			}
		}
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
		if (group != 0 && state)
		{
			foreach (UIToggle other in FindObjectsOfType<UIToggle>())
			{
				if (other != this && other.group == group)
				{
					other.Set(false);
				}
			}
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
