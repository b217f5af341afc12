using System.Collections.Generic;
using UnityEngine;

namespace GARLETOR.DebugConsole
{
	/// <summary>
	/// Lays its buttons out left to right from the top of its area, going on to the next row when one is full.
	/// A button's own draw area x and y move it from its place.
	/// </summary>
	public class DebugConsoleHorizontal
	{
		const float k_Spacing = 8f;

		readonly Rect area;
		readonly List<DebugConsoleActionButton> buttons = new List<DebugConsoleActionButton>();

		public DebugConsoleHorizontal(Rect area)
		{
			this.area = area;
		}

		public void Add(DebugConsoleActionButton button)
		{
			if (button != null)
			{
				buttons.Add(button);
			}
		}

		public DebugConsoleActionButton Get(int id)
		{
			foreach (DebugConsoleActionButton button in buttons)
			{
				if (button.id == id)
				{
					return button;
				}
			}
			return null;
		}

		public void Draw()
		{
			float x = area.x;
			float y = area.y;
			float rowHeight = 0f;

			foreach (DebugConsoleActionButton button in buttons)
			{
				Rect size = button.drawArea;
				if (x > area.x && x + size.width > area.xMax)
				{
					x = area.x;
					y += rowHeight + k_Spacing;
					rowHeight = 0f;
				}

				button.Draw(new Rect(x + size.x, y + size.y, size.width, size.height));

				x += size.width + k_Spacing;
				rowHeight = Mathf.Max(rowHeight, size.height);
			}
		}
	}
}
