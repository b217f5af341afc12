// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: a named controller with its clips.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}
}
