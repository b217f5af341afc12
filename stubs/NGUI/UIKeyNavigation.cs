// Stand-in for NGUI's UIKeyNavigation (moves the selection between UI objects with keys); only its static reset is used.
using UnityEngine;

public class UIKeyNavigation : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
