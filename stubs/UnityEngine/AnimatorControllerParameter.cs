// Stand-in for Unity's UnityEngine.AnimatorControllerParameter.
namespace UnityEngine
{
	public class AnimatorControllerParameter
	{
		public string name { get; set; }

		public AnimatorControllerParameterType type { get; set; }
	}
}
