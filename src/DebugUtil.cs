using UnityEngine;

// Class: DebugUtil
//
// Logging for debug builds.
//
public static class DebugUtil
{
	public static void DebugLog(string message)
	{
		Debug.Log(message);
	}
}
