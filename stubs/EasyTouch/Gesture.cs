// Stand-in for EasyTouch's Gesture: what a touch event reports.
using UnityEngine;

public class Gesture
{
	public int touchCount;
	public Vector2 startPosition;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float actionTime;
	public float deltaTime;
	public Vector2 swipeVector;
	public float deltaPinch;
	public float twistAngle;
	public GameObject pickObject;

	// The direction of the swipe or drag in degrees, counter-clockwise from the x axis (-180 to 180).
	public float GetSwipeOrDragAngle()
	{
		return Mathf.Atan2(swipeVector.y, swipeVector.x) * Mathf.Rad2Deg;
	}
}
