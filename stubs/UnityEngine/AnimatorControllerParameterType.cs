// Stand-in for Unity's UnityEngine.AnimatorControllerParameterType.
namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}
}
