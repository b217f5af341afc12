using System.Collections.Generic;

namespace online.client.services.cms.imagelib
{
	/// <summary>
	/// Loads many images of the image library at once; ImageLoader names its callback.
	/// </summary>
	public class BulkImageLoader
	{
		public delegate void ImagesLoadedDelegate(List<ImageLibClient.ImageCacheEntry> loadedImages);
	}
}
