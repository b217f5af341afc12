// Stand-in for Unity's UnityEngine.GUI (immediate-mode GUI): nothing is drawn.
namespace UnityEngine
{
	public class GUI
	{
		static GUISkin currentSkin;

		public static Color color { get; set; } = Color.white;

		public static GUISkin skin
		{
			get { return currentSkin ?? (currentSkin = new GUISkin()); }
			set { currentSkin = value; }
		}

		public static void Label(Rect position, string text)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}
}
