// Stand-in for NGUI's SpringPosition: springs its object to a target position on the frame loop, then calls onFinished.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	private float strength = 10f;
	public bool worldSpace = false;
	public OnFinished onFinished;

	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		Vector3 pos = worldSpace ? transform.position : transform.localPosition;
		pos = Vector3.Lerp(pos, target, 1f - Mathf.Exp(-strength * delta));
		bool done = (pos - target).sqrMagnitude < 0.0001f;
		if (done)
		{
			pos = target;
		}
		if (worldSpace)
		{
			transform.position = pos;
		}
		else
		{
			transform.localPosition = pos;
		}
		if (done)
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}

	public static void ResetStaticVariables()
	{
	}
}
