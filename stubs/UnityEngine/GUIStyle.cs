// Stand-in for Unity's UnityEngine.GUIStyle: text settings of the immediate-mode GUI.
namespace UnityEngine
{
	public sealed class GUIStyle
	{
		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
		}

		public int fontSize { get; set; }
	}
}
