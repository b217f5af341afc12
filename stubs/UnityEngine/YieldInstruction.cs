// Stand-in for Unity's UnityEngine.YieldInstruction: base of the things a coroutine yields.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
