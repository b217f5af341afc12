// Stand-in for NGUI's UIDrawCall: only its render callback type; nothing is drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public delegate void OnRenderCallback(Material mat);

	public static void ResetStaticVariables()
	{
	}
}
