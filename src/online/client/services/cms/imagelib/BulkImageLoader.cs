using System.Collections.Generic;
using online.common.services.cms.imagelib;

namespace online.client.services.cms.imagelib
{
	/// <summary>
	/// Loads many images of the image library at once, and calls back with their cache entries
	/// once none of them is still being resolved or downloaded (checked on each Tick).
	/// </summary>
	public class BulkImageLoader : ImageLoader
	{
		public delegate void ImagesLoadedDelegate(List<ImageLibClient.ImageCacheEntry> loadedImages);

		private class Batch
		{
			public List<string> names;
			public ImagesLoadedDelegate callback;
		}

		private readonly IImageLibClient _imageLibClient;
		private readonly int _width;
		private readonly int _height;
		private readonly IAtlasSprite _placeholder;
		private readonly List<Batch> _batches = new List<Batch>();

		public BulkImageLoader(IImageLibClient imageLibClient, int width, int height, IAtlasSprite placeholder)
		{
			_imageLibClient = imageLibClient;
			_width = width;
			_height = height;
			_placeholder = placeholder;
		}

		public void LoadImages(IEnumerable<string> imageNames, ImagesLoadedDelegate callback = null, string forSystem = null)
		{
			Batch batch = new Batch { names = new List<string>(imageNames ?? new string[0]), callback = callback };
			foreach (string name in batch.names)
			{
				_imageLibClient.GetImage(name, _width, _height, _placeholder);
			}
			_batches.Add(batch);
			Tick();
		}

		/// <summary>
		/// Calls back the batches whose images are all settled; true while some are still loading.
		/// </summary>
		public bool Tick()
		{
			for (int i = _batches.Count - 1; i >= 0; i--)
			{
				Batch batch = _batches[i];
				if (batch.names.Exists(name => _imageLibClient.IsDownloading(name)))
				{
					continue;
				}
				_batches.RemoveAt(i);
				List<ImageLibClient.ImageCacheEntry> loaded = new List<ImageLibClient.ImageCacheEntry>();
				foreach (string name in batch.names)
				{
					ImageLibClient.ImageCacheEntry entry = _imageLibClient.GetImageState(name);
					if (entry != null && entry.state == ImageDownloadState.CHECKED_UP_TO_DATE)
					{
						loaded.Add(entry);
					}
				}
				if (batch.callback != null)
				{
					batch.callback(loaded);
				}
			}
			return _batches.Count > 0;
		}
	}
}
