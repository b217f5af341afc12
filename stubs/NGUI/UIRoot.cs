// Stand-in for NGUI's UIRoot: the top of a UI, keeping the list of roots and its design size.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualWidth = 1280;
	public int manualHeight = 720;

	public float pixelSizeAdjustment
	{
		get
		{
			int screenHeight = Screen.height;
			return screenHeight > 1 ? (float)manualHeight / screenHeight : 1f;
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
		list.Clear();
	}
}
