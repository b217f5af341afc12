// Stand-in for NGUI's UICenterOnChild: moves the scroll view's panel so that a child (the given one, or the nearest) sits at its centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;

	private GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	protected virtual void OnEnable()
	{
		Recenter();
	}

	public void Recenter()
	{
		Transform panelTrans = PanelTransform();
		Vector3 center = panelTrans.position;
		Transform trans = transform;
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy)
			{
				continue;
			}
			float sqrDist = (t.position - center).sqrMagnitude;
			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}
		CenterOn(closest);
	}

	public void CenterOn(Transform target)
	{
		if (target == null)
		{
			mCenteredObject = null;
			return;
		}
		mCenteredObject = target.gameObject;
		Transform panelTrans = PanelTransform();
		if (panelTrans != transform)
		{
			Vector3 offset = panelTrans.InverseTransformPoint(target.position);
			offset.z = 0f;
			// The panel jumps at once and onFinished runs now, while NGUI's UICenterOnChild
			// springs the panel there with SpringPanel and calls onFinished when the spring ends.
			panelTrans.localPosition = panelTrans.localPosition - offset;
		}
		if (onFinished != null)
		{
			onFinished();
		}
	}

	private Transform PanelTransform()
	{
		UIScrollView scrollView = GetComponentInParent<UIScrollView>();
		if (scrollView != null)
		{
			return scrollView.transform;
		}
		UIPanel panel = GetComponentInParent<UIPanel>();
		return panel != null ? panel.transform : transform;
	}
}
