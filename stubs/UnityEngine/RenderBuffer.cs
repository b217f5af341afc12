// Stand-in for Unity's UnityEngine.RenderBuffer: a color or depth buffer of a render texture.
namespace UnityEngine
{
	public struct RenderBuffer
	{
		internal RenderTexture owner;
	}
}
