// Stand-in for NGUI's UICamera: the UI's event camera, holding the hovered object, the last touch and the click listeners.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public static VoidDelegate onClick;
	public static bool inputHasFocus = false;
	public static GameObject hoveredObject;
	public static Vector2 lastTouchPosition = Vector2.zero;

	private static List<UICamera> list = new List<UICamera>();

	public LayerMask eventReceiverMask = -1;

	public static Camera mainCamera
	{
		get
		{
			// Cameras come in the order their UICamera was enabled, while NGUI sorts its camera
			// list by camera depth.
			for (int i = 0; i < list.Count; ++i)
			{
				Camera cam = list[i] != null ? list[i].GetComponent<Camera>() : null;
				if (cam != null)
				{
					return cam;
				}
			}
			return null;
		}
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	public static void ResetStaticVariables()
	{
		onClick = null;
		inputHasFocus = false;
		hoveredObject = null;
		lastTouchPosition = Vector2.zero;
		list.Clear();
	}
}
