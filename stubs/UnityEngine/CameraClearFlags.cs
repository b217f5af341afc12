// Stand-in for Unity's UnityEngine.CameraClearFlags.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Color = 2,
		Nothing = 4
	}
}
