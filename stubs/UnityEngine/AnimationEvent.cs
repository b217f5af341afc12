// Stand-in for Unity's UnityEngine.AnimationEvent.
namespace UnityEngine
{
	/// <summary>
	/// Lacks Unity's float and object parameters.
	/// </summary>
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }

		public float time { get; set; }

		public string stringParameter { get; set; }

		public int intParameter { get; set; }
	}
}
