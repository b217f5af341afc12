using UnityEngine;

namespace GARLETOR.DebugConsole
{
	/// <summary>
	/// The sizes of the debug console's buttons, scaled to the screen.
	/// </summary>
	public static class DebugPresets
	{
		public static Rect normalButtonRect
		{
			get { return new Rect(0f, 0f, GARLETORDebugConsoleDevice.ScaleX(180f), GARLETORDebugConsoleDevice.ScaleY(60f)); }
		}

		public static Rect bigButtonRect
		{
			get { return new Rect(0f, 0f, GARLETORDebugConsoleDevice.ScaleX(240f), GARLETORDebugConsoleDevice.ScaleY(90f)); }
		}
	}
}
