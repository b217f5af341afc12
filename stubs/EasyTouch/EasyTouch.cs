// Stand-in for EasyTouch's EasyTouch component. It reads no input: its events are raised by whoever calls RaiseEvent
// (the start program or a test), unless touch is turned off with SetEnabled(false).
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchStartHandler(Gesture gesture);
	public delegate void TouchDownHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);
	public delegate void SwipeHandler(Gesture gesture);
	public delegate void SwipeEndHandler(Gesture gesture);
	public delegate void DragEndHandler(Gesture gesture);
	public delegate void DoubleTapHandler(Gesture gesture);
	public delegate void LongTapStartHandler(Gesture gesture);
	public delegate void LongTapEndHandler(Gesture gesture);

	public enum EvtType
	{
		On_TouchStart,
		On_TouchDown,
		On_TouchUp,
		On_Swipe,
		On_SwipeEnd,
		On_DragEnd,
		On_DoubleTap,
		On_LongTapStart,
		On_LongTapEnd,
	}

	public static event TouchStartHandler On_TouchStart;
	public static event TouchDownHandler On_TouchDown;
	public static event TouchUpHandler On_TouchUp;
	public static event SwipeHandler On_Swipe;
	public static event SwipeEndHandler On_SwipeEnd;
	public static event DragEndHandler On_DragEnd;
	public static event DoubleTapHandler On_DoubleTap;
	public static event LongTapStartHandler On_LongTapStart;
	public static event LongTapEndHandler On_LongTapEnd;

	private static EasyTouch current;
	private static bool enable = true;
	private static int touchCount;

	public List<ECamera> touchCameras = new List<ECamera>();
	public List<Camera> nGUICameras = new List<Camera>();
	public float longTapTime = 1f;

	// The scene's EasyTouch; one is made if the scene has none.
	public static EasyTouch instance
	{
		get
		{
			if (current == null)
			{
				current = new GameObject("EasyTouch").AddComponent<EasyTouch>();
			}
			return current;
		}
	}

	private void Awake()
	{
		if (current == null)
		{
			current = this;
		}
	}

	public static void SetEnabled(bool enable)
	{
		EasyTouch.enable = enable;
	}

	/// <summary>
	/// Cameras are only stored and nothing is picked through them, so a gesture keeps whatever
	/// pickObject its raiser set. EasyTouch itself raycasts through these cameras.
	/// </summary>
	public static void SetCamera(Camera cam, bool guiCam)
	{
		instance.touchCameras.Add(new ECamera(cam, guiCam));
	}

	/// <summary>
	/// This value is only stored and no long tap is timed, unlike EasyTouch, which raises long-tap
	/// events after this many seconds.
	/// </summary>
	public static void SetlongTapTime(float longTapTime)
	{
		instance.longTapTime = longTapTime;
	}

	// The fingers down in the gesture being raised; none once a touch, swipe or drag has ended.
	public static int GetTouchCount()
	{
		return touchCount;
	}

	public static void RaiseEvent(EvtType evt, Gesture gesture)
	{
		if (!enable)
		{
			return;
		}
		touchCount = gesture.touchCount;
		switch (evt)
		{
			case EvtType.On_TouchStart:
				if (On_TouchStart != null) On_TouchStart(gesture);
				break;
			case EvtType.On_TouchDown:
				if (On_TouchDown != null) On_TouchDown(gesture);
				break;
			case EvtType.On_TouchUp:
				if (On_TouchUp != null) On_TouchUp(gesture);
				break;
			case EvtType.On_Swipe:
				if (On_Swipe != null) On_Swipe(gesture);
				break;
			case EvtType.On_SwipeEnd:
				if (On_SwipeEnd != null) On_SwipeEnd(gesture);
				break;
			case EvtType.On_DragEnd:
				if (On_DragEnd != null) On_DragEnd(gesture);
				break;
			case EvtType.On_DoubleTap:
				if (On_DoubleTap != null) On_DoubleTap(gesture);
				break;
			case EvtType.On_LongTapStart:
				if (On_LongTapStart != null) On_LongTapStart(gesture);
				break;
			case EvtType.On_LongTapEnd:
				if (On_LongTapEnd != null) On_LongTapEnd(gesture);
				break;
		}
		if (evt == EvtType.On_TouchUp || evt == EvtType.On_SwipeEnd || evt == EvtType.On_DragEnd || evt == EvtType.On_LongTapEnd)
		{
			touchCount = 0;
		}
	}

	public static void ResetStaticVariables()
	{
		On_TouchStart = null;
		On_TouchDown = null;
		On_TouchUp = null;
		On_Swipe = null;
		On_SwipeEnd = null;
		On_DragEnd = null;
		On_DoubleTap = null;
		On_LongTapStart = null;
		On_LongTapEnd = null;
		current = null;
		enable = true;
		touchCount = 0;
	}
}
