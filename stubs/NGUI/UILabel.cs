// Stand-in for NGUI's UILabel: a widget holding a text and its look; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	private string mText = "";
	private int mFontSize = 16;
	private NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	private bool mApplyGradient = false;
	private Color mGradientTop = Color.white;
	private Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text
	{
		get { return mText; }
		set
		{
			string val = value ?? "";
			if (mText != val)
			{
				mText = val;
				mChanged = true;
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			if (mFontSize != value)
			{
				mFontSize = value;
				mChanged = true;
			}
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set
		{
			if (mAlignment != value)
			{
				mAlignment = value;
				mChanged = true;
			}
		}
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set
		{
			mApplyGradient = value;
			mChanged = true;
		}
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set
		{
			mGradientTop = value;
			mChanged = true;
		}
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set
		{
			mGradientBottom = value;
			mChanged = true;
		}
	}

	public Vector2 printedSize
	{
		get
		{
			// This is a rough estimate, not NGUI's font measurement: each character counts half
			// the font size wide and each line one font size high, so "ab\ncde" at size 16 gives
			// 24 by 32.
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Mathf.Max(longest, line.Length);
			}
			return new Vector2(longest * mFontSize * 0.5f, lines.Length * mFontSize);
		}
	}

	public static void ResetStaticVariables()
	{
	}
}
