// Stand-in for NGUI's UIScrollView: holds its drag amount and its drag notifications, and moves its content (its panel's
// object) as a finger drags it; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	private Vector2 mDragAmount = Vector2.zero;
	private bool mCalculatedBounds = false;

	public void InvalidateBounds()
	{
		mCalculatedBounds = false;
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		mCalculatedBounds = true;
		mDragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
	}

	public void ResetPosition()
	{
		if (NGUITools.GetActive(this))
		{
			InvalidateBounds();
			Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
			SetDragAmount(pv.x, 1f - pv.y, false);
			SetDragAmount(pv.x, 1f - pv.y, true);
		}
	}

	public static void ResetStaticVariables()
	{
	}
}
