// Stand-in for Unity's UnityEngine.AudioClip: a named sound of a length; nothing plays.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}
}
