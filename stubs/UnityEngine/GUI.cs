// Stand-in for Unity's UnityEngine.GUI (immediate-mode GUI): nothing is drawn; the labels of the last frame's OnGUI are
// kept for the host to show (Drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		static GUISkin currentSkin;

		/// <summary>The labels drawn in the last frame, each with its place on the screen (from its top left).</summary>
		public static readonly List<KeyValuePair<Rect, string>> Drawn = new List<KeyValuePair<Rect, string>>();

		public static Color color { get; set; } = Color.white;

		public static GUISkin skin
		{
			get { return currentSkin ?? (currentSkin = new GUISkin()); }
			set { currentSkin = value; }
		}

		public static void Label(Rect position, string text)
		{
			Drawn.Add(new KeyValuePair<Rect, string>(position, text));
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Label(position, text);
		}
	}
}
