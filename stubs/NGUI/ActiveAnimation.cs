// Stand-in for NGUI's ActiveAnimation (plays an Animation on a UI object); only its static reset is used.
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
