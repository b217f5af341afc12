// Stand-in for NGUI's UITable: lays its children out one under another, each as tall as its widget.
using UnityEngine;

public class UITable : UIWidgetContainer
{
	private bool mReposition = false;

	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void LateUpdate()
	{
		if (mReposition)
		{
			Reposition();
		}
		enabled = false;
	}

	/// <summary>
	/// Stacks the active children in a single column by their own widget's height; NGUI's columns,
	/// padding and sorting are absent.
	/// </summary>
	public void Reposition()
	{
		mReposition = false;
		Transform myTrans = transform;
		float y = 0f;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!t.gameObject.activeSelf)
			{
				continue;
			}
			UIWidget w = t.GetComponent<UIWidget>();
			float height = w != null ? w.height : 0f;
			float top = w != null ? w.drawingDimensions.w : 0f;
			t.localPosition = new Vector3(t.localPosition.x, y - top, t.localPosition.z);
			y -= height;
		}
	}
}
