// Stand-in for Unity's UnityEngine.Graphics: nothing is drawn; the render target is recorded.
namespace UnityEngine
{
	public class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}

		public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
		{
			RenderTexture.active = colorBuffer.owner;
		}
	}
}
