namespace online.client.services.cms.imagelib.atlasing
{
	/// <summary>
	/// Where a sprite lies in its atlas texture, in pixels.
	/// </summary>
	public class SpriteRect
	{
		public readonly ushort X;
		public readonly ushort Y;
		public readonly ushort Width;
		public readonly ushort Height;

		public SpriteRect(ushort x, ushort y, ushort width, ushort height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
