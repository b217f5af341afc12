/*
 * Image cache client that returns cache entries for named images or URL images, each with a
 * placeholder. It also exposes atlases by size or by image name and reports download state.
 */
namespace online.client.services.cms.imagelib {
  public interface IImageLibClient {
    /// <summary>
    /// The default expiry here is 240 seconds (four minutes), against 86400 seconds (one day) for
    /// URL images.
    /// </summary>
    ImageLibClient.ImageCacheEntry GetImage (string name, int w, int h, byte[] placeholderImageData, int cacheExpiryTimeSeconds = 240, bool isHighPriority = false);

    ImageLibClient.ImageCacheEntry GetImage (string name, int w, int h, IAtlasSprite placeholderImageData, int cacheExpiryTimeSeconds = 240, bool isHighPriority = false);

    ImageLibClient.ImageCacheEntry GetImageFromURL (string name, string url, int w, int h, IAtlasSprite placeholderSprite, int cacheExpiryTimeSeconds = 86400, bool isHighPriority = false);

    bool IsDownloading (string name);

    ImageLibClient.ImageCacheEntry GetImageState (string name);

    IAtlasBuilder GetAtlasBySize (int width, int height);

    IAtlasBuilder GetAtlasByImageName (string name);

    IAtlasBuilder GetOrCreateAtlasBySize (int width, int height);

    bool Tick ();

    bool IsDownloading ();
  }
}
