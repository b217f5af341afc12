// Stand-in for NGUI's UIDragDropRoot (the object dragged items are moved under); only its static reset is used.
using UnityEngine;

public class UIDragDropRoot : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
