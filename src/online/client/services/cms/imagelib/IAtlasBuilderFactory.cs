/*
 * Creates atlas builders of a given size, and sprites from image bytes.
 */
namespace online.client.services.cms.imagelib {
  public interface IAtlasBuilderFactory {
    IAtlasBuilder CreateAtlasBuilder (int width, int height);

    IAtlasSprite CreateSprite (byte[] imageData);
  }
}
