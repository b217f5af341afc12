// Stand-in for Unity's UnityEngine.AnimatorClipInfo.
namespace UnityEngine
{
	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; set; }
	}
}
