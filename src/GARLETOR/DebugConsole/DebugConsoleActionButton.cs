using System;
using UnityEngine;

namespace GARLETOR.DebugConsole
{
	/// <summary>
	/// A button of the debug console: shows its label in its draw area and calls its action with its id when pressed.
	/// </summary>
	public class DebugConsoleActionButton
	{
		public readonly int id;
		public Rect drawArea;
		protected string label;
		protected readonly Action<int> action;

		public DebugConsoleActionButton(int id, string label, Action<int> action, Rect drawArea)
		{
			this.id = id;
			this.label = label;
			this.action = action;
			this.drawArea = drawArea;
		}

		public virtual void Press()
		{
			if (action != null)
			{
				action(id);
			}
		}

		/// <summary>
		/// Draws the button at the given place; a touch released on it presses it.
		/// </summary>
		public void Draw(Rect area)
		{
			GUI.Label(area, label);

			foreach (Touch touch in Input.touches)
			{
				if (touch.phase != TouchPhase.Ended)
				{
					continue;
				}
				Vector2 guiPosition = new Vector2(touch.position.x, Screen.height - touch.position.y);
				if (area.Contains(guiPosition))
				{
					Press();
					return;
				}
			}
		}
	}
}
