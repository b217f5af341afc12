// Stand-in for NGUI's UIRect: the base of widgets and panels, with alpha and anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	public void Update()
	{
		UpdateAnchors();
	}

	public void ResetAnchors()
	{
	}

	public void UpdateAnchors()
	{
		OnAnchor();
	}

	public void ResetAndUpdateAnchors()
	{
		ResetAnchors();
		UpdateAnchors();
	}

	protected virtual void OnAnchor()
	{
	}

	public static void ResetStaticVariables()
	{
	}
}
