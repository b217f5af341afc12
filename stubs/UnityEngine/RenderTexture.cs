// Stand-in for Unity's UnityEngine.RenderTexture: a render target's size; nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Has no Create or Release, both of which Unity's RenderTexture has.
	/// </summary>
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.format = format;
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }

		public RenderTextureFormat format { get; set; }

		public int antiAliasing { get; set; } = 1;

		public RenderBuffer colorBuffer
		{
			get { return new RenderBuffer { owner = this }; }
		}

		public RenderBuffer depthBuffer
		{
			get { return new RenderBuffer { owner = this }; }
		}

		public static RenderTexture active { get; set; }
	}
}
