using UnityEngine;

// Class: TimeShiftIndicator
//
// The battle HUD's time-shift button; greyed out and unclickable while disabled.
//
public class TimeShiftIndicator : MonoBehaviour
{
	private bool disabled;

	public bool Disabled
	{
		get { return disabled; }
		set
		{
			disabled = value;
			UIButton button = GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = !value;
			}
		}
	}
}
