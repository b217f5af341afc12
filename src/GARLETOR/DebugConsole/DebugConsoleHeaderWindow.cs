using UnityEngine;

namespace GARLETOR.DebugConsole
{
	/// <summary>
	/// A window of the debug console: a row of header buttons at the top and a body area below them.
	/// </summary>
	public class DebugConsoleHeaderWindow
	{
		protected readonly Rect area;
		protected readonly DebugConsoleHorizontal header;
		protected Rect bodyArea;

		public DebugConsoleHeaderWindow(Rect rect)
		{
			area = rect;
			header = new DebugConsoleHorizontal(rect);
			float headerHeight = GARLETORDebugConsoleDevice.ScaleY(100f);
			bodyArea = new Rect(rect.x, rect.y + headerHeight, rect.width, Mathf.Max(0f, rect.height - headerHeight));
		}

		public void AddHeaderButton(DebugConsoleActionButton button)
		{
			header.Add(button);
		}

		public virtual void Draw()
		{
			header.Draw();
		}
	}
}
