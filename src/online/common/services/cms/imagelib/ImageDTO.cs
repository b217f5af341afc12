/*
 * An image's name, hash, width, height, and URLs for full size and thumbnail.
 */
namespace online.common.services.cms.imagelib
{
	public class ImageDTO
	{
		public string name;
		public string hash;
		public int width;
		public int height;
		public string url;
		public string thumbnailUrl;
	}
}
