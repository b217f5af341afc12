/*
 * Loads a batch of images by name, with an optional callback and a system tag.
 */
using System.Collections.Generic;

namespace online.client.services.cms.imagelib {
  public interface ImageLoader {
    void LoadImages (IEnumerable<string> imageNames, BulkImageLoader.ImagesLoadedDelegate callback = null, string forSystem = null);
  }
}
