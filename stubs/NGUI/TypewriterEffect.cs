// Stand-in for NGUI's TypewriterEffect (reveals a label's text letter by letter); only its static reset is used.
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
