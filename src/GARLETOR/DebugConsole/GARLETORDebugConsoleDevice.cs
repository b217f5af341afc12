using System.Collections.Generic;
using UnityEngine;

namespace GARLETOR.DebugConsole
{
	/// <summary>
	/// The in-game debug console: a row of tabs, one per window, and the open window below them, drawn while the
	/// console is open. Sizes are given for a 1280x720 screen and scaled to the real one.
	/// </summary>
	public class GARLETORDebugConsoleDevice : MonoBehaviour
	{
		const float k_ReferenceWidth = 1280f;
		const float k_ReferenceHeight = 720f;
		const float k_TabHeight = 70f;

		/// <summary>
		/// The console's windows by name, with a tab button each.
		/// </summary>
		protected class WindowContainer
		{
			readonly List<string> names = new List<string>();
			readonly List<DebugConsoleHeaderWindow> windows = new List<DebugConsoleHeaderWindow>();
			readonly DebugConsoleHorizontal tabs;

			public WindowContainer(Rect tabArea)
			{
				tabs = new DebugConsoleHorizontal(tabArea);
			}

			public int Current { get; private set; }

			public void AddWindow(string name, DebugConsoleHeaderWindow window)
			{
				int index = windows.Count;
				names.Add(name);
				windows.Add(window);
				tabs.Add(new DebugConsoleActionButton(index, name, Select, DebugPresets.normalButtonRect));
			}

			void Select(int index)
			{
				Current = index;
			}

			public void Draw()
			{
				tabs.Draw();
				if (Current >= 0 && Current < windows.Count)
				{
					windows[Current].Draw();
				}
			}
		}

		static bool s_Open;

		protected WindowContainer windowContainer;

		public static void ResetStaticVariables()
		{
			s_Open = false;
		}

		public static float ScaleX(float x)
		{
			return x * Screen.width / k_ReferenceWidth;
		}

		public static float ScaleY(float y)
		{
			return y * Screen.height / k_ReferenceHeight;
		}

		public static void AddOffset(ref Rect rect, Vector2 offset)
		{
			rect.x += offset.x;
			rect.y += offset.y;
		}

		/// <summary>
		/// The area below the tabs where the windows draw.
		/// </summary>
		protected Rect WindowContainerBodyArea
		{
			get
			{
				float top = ScaleY(k_TabHeight) + ScaleY(10f);
				return new Rect(ScaleX(10f), top, Screen.width - ScaleX(20f), Screen.height - top - ScaleY(10f));
			}
		}

		protected virtual void CreateWindows()
		{
			windowContainer = new WindowContainer(new Rect(ScaleX(10f), ScaleY(5f), Screen.width - ScaleX(20f), ScaleY(k_TabHeight)));
		}

		protected virtual void OnEnable()
		{
			if (windowContainer == null)
			{
				CreateWindows();
			}
			Open();
		}

		public virtual void Open()
		{
			s_Open = true;
		}

		public virtual void Close(int id)
		{
			s_Open = false;
		}

		protected virtual void OnGUI()
		{
			if (s_Open && windowContainer != null)
			{
				windowContainer.Draw();
			}
		}
	}
}
