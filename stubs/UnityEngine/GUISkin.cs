// Stand-in for Unity's UnityEngine.GUISkin: the styles of the immediate-mode GUI.
namespace UnityEngine
{
	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label { get; set; } = new GUIStyle();
	}
}
