// Stand-in for NGUI's UIPlayTween (plays tweens on a UI event); only its static reset is used.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
