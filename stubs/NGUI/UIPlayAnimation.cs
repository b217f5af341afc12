// Stand-in for NGUI's UIPlayAnimation (plays an Animation on a UI event); only its static reset is used.
using UnityEngine;

public class UIPlayAnimation : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
