// Stand-in for Unity's UnityEngine.GL: no graphics device here; calls do nothing.
using System;

namespace UnityEngine
{
	public sealed class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
		}

		public static void IssuePluginEvent(IntPtr callback, int eventID)
		{
		}
	}
}
