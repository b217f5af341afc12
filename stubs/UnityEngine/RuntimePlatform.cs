// Stand-in for Unity's UnityEngine.RuntimePlatform.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}
}
