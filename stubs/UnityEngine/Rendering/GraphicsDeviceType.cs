// Stand-in for Unity's UnityEngine.Rendering.GraphicsDeviceType.
namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		Null = 4,
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Metal = 16
	}
}
