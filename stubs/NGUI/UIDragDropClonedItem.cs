// Stand-in for the game's NGUI drag-drop item that drags a clone of itself (cloneOnDrag) carrying showAmount, and drops into the UIDragDropContainer under UICamera.hoveredObject.
using UnityEngine;

public class UIDragDropClonedItem : MonoBehaviour
{
	public delegate void CloneDelegate(UIDragDropClonedItem clone);

	public bool cloneOnDrag = false;
	public long showAmount = 0;

	public event CloneDelegate OnClone;

	private bool mIsClone = false;
	private bool mDragging = false;

	public bool IsClone
	{
		get { return mIsClone; }
	}

	protected virtual void OnDragStart()
	{
		if (!enabled || mDragging)
		{
			return;
		}
		if (cloneOnDrag)
		{
			Transform parent = transform.parent;
			GameObject clone = NGUITools.AddChild(parent != null ? parent.gameObject : null, gameObject);
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localScale = transform.localScale;
			UIDragDropClonedItem item = clone.GetComponent<UIDragDropClonedItem>();
			item.mIsClone = true;
			item.cloneOnDrag = false;
			item.showAmount = showAmount;
			item.mDragging = true;
			if (OnClone != null)
			{
				OnClone(item);
			}
		}
		else
		{
			mDragging = true;
		}
	}

	protected virtual void OnDragEnd()
	{
		if (mDragging)
		{
			Drop(UICamera.hoveredObject);
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isPressed && mDragging)
		{
			Drop(UICamera.hoveredObject);
		}
	}

	private void Drop(GameObject surface)
	{
		mDragging = false;
		UIDragDropContainer container = surface != null ? surface.GetComponentInParent<UIDragDropContainer>() : null;
		if (container != null)
		{
			transform.parent = container.transform;
		}
	}
}
