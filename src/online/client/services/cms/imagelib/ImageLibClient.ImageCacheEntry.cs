/*
 * Adds to each image cache entry the source of its picture and its download state.
 */
using online.common.services.cms.imagelib;

namespace online.client.services.cms.imagelib
{
	public partial class ImageLibClient
	{
		public partial class ImageCacheEntry
		{
			public ImageSource imageSource;

			public ImageDownloadState state;
		}
	}
}
