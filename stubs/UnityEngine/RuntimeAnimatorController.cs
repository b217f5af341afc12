// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: a named controller with its clips, and the tag of the
// layers' own states (those Play names and the one a layer starts in), where a triggered state ends.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public string stateTag { get; set; }
	}
}
