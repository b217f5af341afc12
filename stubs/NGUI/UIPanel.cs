// Stand-in for NGUI's UIPanel: holds the depth and alpha of a group of widgets; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	private float mAlpha = 1f;
	private int mDepth = 0;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 GetViewSize()
	{
		return new Vector2(Screen.width, Screen.height);
	}

	public static void ResetStaticVariables()
	{
	}
}
