// Stand-in for NGUI's UITooltip (shows the tooltip of the hovered object); only its static reset is used.
using UnityEngine;

public class UITooltip : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
