// Stand-in for NGUI's UIWidget: a sized, coloured, layered rectangle of the UI; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;
	protected Shader mShader;
	protected Material mMaterial;
	protected bool mChanged = true;

	/// <summary>
	/// Nothing is drawn in this stub, so this is never called; NGUI calls it when the widget's draw
	/// call renders.
	/// </summary>
	public UIDrawCall.OnRenderCallback onRender;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				mChanged = true;
			}
		}
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			if (mWidth != value)
			{
				mWidth = Mathf.Max(0, value);
				mChanged = true;
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			if (mHeight != value)
			{
				mHeight = Mathf.Max(0, value);
				mChanged = true;
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				mChanged = true;
			}
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				mChanged = true;
			}
		}
	}

	public virtual Shader shader
	{
		get { return mShader; }
		set
		{
			mShader = value;
			mChanged = true;
		}
	}

	public virtual Material material
	{
		get { return mMaterial; }
		set
		{
			mMaterial = value;
			mChanged = true;
		}
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	public Vector3 localCenter
	{
		get
		{
			Vector4 d = drawingDimensions;
			return new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, 0f);
		}
	}

	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	public void MarkAsChanged()
	{
		mChanged = true;
	}

	public void SetDirty()
	{
		mChanged = true;
	}

	/// <summary>
	/// Only the left and right anchors are applied, and only when both have a target; NGUI also
	/// applies the top and bottom anchors.
	/// </summary>
	protected override void OnAnchor()
	{
		if (leftAnchor.target == null || rightAnchor.target == null)
		{
			return;
		}
		float left = AnchorX(leftAnchor);
		float right = AnchorX(rightAnchor);
		Vector3 pos = transform.position;
		Vector2 offset = NGUIMath.GetPivotOffset(mPivot);
		width = Mathf.RoundToInt(right - left);
		pos.x = left + offset.x * (right - left);
		transform.position = pos;
	}

	private static float AnchorX(AnchorPoint anchor)
	{
		UIWidget target = anchor.target.GetComponent<UIWidget>();
		float x = anchor.target.position.x;
		if (target != null)
		{
			Vector4 d = target.drawingDimensions;
			x += Mathf.Lerp(d.x, d.z, anchor.relative);
		}
		return x + anchor.absolute;
	}
}
