/*
 * Fixed-size atlas that takes named sprites, checks for names and fills a UITexture by id.
 */
namespace online.client.services.cms.imagelib {
  public interface IAtlasBuilder {
    int Width { get; }

    int Height { get; }

    void AddSprite (string name, IAtlasSprite sprite);

    bool HasSprite (string name);

    void SetUITextureById (string id, UITexture container);
  }
}
