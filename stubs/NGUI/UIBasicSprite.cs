// Stand-in for NGUI's UIBasicSprite: the base of sprites and textures, with fill and flip.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	protected float mFillAmount = 1f;
	protected Flip mFlip = Flip.Nothing;

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mFillAmount != val)
			{
				mFillAmount = val;
				mChanged = true;
			}
		}
	}

	public Flip flip
	{
		get { return mFlip; }
		set
		{
			if (mFlip != value)
			{
				mFlip = value;
				mChanged = true;
			}
		}
	}

	public static void ResetStaticVariables()
	{
	}
}
