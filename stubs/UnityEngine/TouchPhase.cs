// Stand-in for Unity's UnityEngine.TouchPhase.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Ended = 3,
		Canceled = 4
	}
}
