// Stand-in for NGUI's SpringPanel (springs a scroll view's panel to a position); only its finish callback type and static reset are used.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static void ResetStaticVariables()
	{
	}
}
