namespace online.client.services.cms.imagelib.atlasing
{
	/// <summary>
	/// Where a sprite lies in its atlas texture, in pixels.
	/// </summary>
	public class SpriteRect
	{
		public readonly int X;
		public readonly int Y;
		public readonly int Width;
		public readonly int Height;

		public SpriteRect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
