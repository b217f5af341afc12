// Stand-in for Unity's UnityEngine.Texture2D: a pixel buffer in memory.
using System;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			Resize(width, height);
			format = textureFormat;
		}

		public TextureFormat format { get; private set; }

		public bool Resize(int width, int height)
		{
			base.width = width;
			base.height = height;
			pixels = new Color[Math.Max(0, width * height)];
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels.Length == 0 ? Color.clear : pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}

		public Color GetPixelBilinear(float u, float v)
		{
			if (pixels.Length == 0)
				return Color.clear;
			float x = u * width - 0.5f;
			float y = v * height - 0.5f;
			int x0 = Mathf.FloorToInt(x);
			int y0 = Mathf.FloorToInt(y);
			float fx = x - x0;
			float fy = y - y0;
			Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.LerpUnclamped(a, b, fy);
		}

		public IntPtr GetNativeTexturePtr()
		{
			return new IntPtr(GetInstanceID());
		}

		public Color32[] GetPixels32()
		{
			return Array.ConvertAll(pixels, c => (Color32)c);
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < colors.Length && i < pixels.Length; i++)
				pixels[i] = colors[i];
		}

		/// <summary>
		/// Does nothing; Unity uploads the pixels to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Only checks that data is not empty, so the pixels and size stay as they were; Unity
		/// decodes the image and resizes the texture to it.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			return data != null && data.Length > 0;
		}

		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			for (int row = 0; row < blockHeight; row++)
				for (int col = 0; col < blockWidth; col++)
				{
					int i = row * blockWidth + col;
					if (colors != null && i < colors.Length)
						SetPixel(x + col, y + row, colors[i]);
				}
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}
	}
}
