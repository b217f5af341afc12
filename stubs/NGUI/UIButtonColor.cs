// Stand-in for NGUI's UIButtonColor: a control that colours its widget by state (normal, hover, pressed, disabled).
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	protected Color mDefaultColor = Color.white;
	protected bool mInitDone = false;
	protected UIWidget mWidget;
	protected State mState = State.Normal;

	public Color defaultColor
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			mDefaultColor = value;
			if (mState == State.Normal)
			{
				ApplyColor(value);
			}
		}
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		mWidget = GetComponent<UIWidget>();
		if (mWidget != null)
		{
			mDefaultColor = mWidget.color;
		}
	}

	protected virtual void OnEnable()
	{
		if (!mInitDone)
		{
			OnInit();
		}
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled)
		{
			return;
		}
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	/// <summary>
	/// This stub ignores instant and sets the colour at once, while NGUI's UIButtonColor tweens the
	/// colour over a duration unless instant is true.
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone)
		{
			OnInit();
		}
		mState = state;
		switch (state)
		{
			case State.Hover:
				ApplyColor(hover);
				break;
			case State.Pressed:
				ApplyColor(pressed);
				break;
			case State.Disabled:
				ApplyColor(disabledColor);
				break;
			default:
				ApplyColor(mDefaultColor);
				break;
		}
	}

	private void ApplyColor(Color c)
	{
		if (mWidget != null)
		{
			mWidget.color = c;
		}
	}
}
