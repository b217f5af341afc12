// Stand-in for NGUI's UIButton: a clickable control that runs its onClick list when clicked and enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	private string mNormalSprite;
	private string mHoverSprite;
	private string mPressedSprite;
	private bool mIsEnabled = true;
	private UISprite mSprite;

	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider col = GetComponent<Collider>();
			if (col != null && !col.enabled)
			{
				return false;
			}
			// Without a collider this stub falls back to mIsEnabled, while NGUI's UIButton takes
			// enablement from its collider alone and reports false when there is none.
			return mIsEnabled;
		}
		set
		{
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public string normalSprite
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			mNormalSprite = value;
			if (mState == State.Normal)
			{
				SetSprite(value);
			}
		}
	}

	public string hoverSprite
	{
		get { return mHoverSprite; }
		set
		{
			mHoverSprite = value;
			if (mState == State.Hover)
			{
				SetSprite(value);
			}
		}
	}

	public string pressedSprite
	{
		get { return mPressedSprite; }
		set
		{
			mPressedSprite = value;
			if (mState == State.Pressed)
			{
				SetSprite(value);
			}
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = mWidget as UISprite;
		if (mSprite != null && mNormalSprite == null)
		{
			mNormalSprite = mSprite.spriteName;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		SetState(isEnabled ? State.Normal : State.Disabled, true);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnPress(bool isPressed)
	{
		if (!isEnabled)
		{
			return;
		}
		base.OnPress(isPressed);
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		switch (state)
		{
			case State.Hover:
				SetSprite(mHoverSprite);
				break;
			case State.Pressed:
				SetSprite(mPressedSprite);
				break;
			// Disabled also lands here and shows the normal sprite, because this stub has no
			// disabled sprite, unlike NGUI's UIButton.
			default:
				SetSprite(mNormalSprite);
				break;
		}
	}

	private void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp))
		{
			mSprite.spriteName = sp;
		}
	}
}
