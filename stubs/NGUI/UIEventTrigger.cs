// Stand-in for NGUI's UIEventTrigger (runs event lists on UI events); only its static reset is used.
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
