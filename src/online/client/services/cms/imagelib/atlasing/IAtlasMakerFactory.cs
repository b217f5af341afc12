/*
 * Creates atlas makers from a single size value.
 */
namespace online.client.services.cms.imagelib.atlasing {
  public interface IAtlasMakerFactory {
    IAtlasMaker CreateAtlasMaker (int size);
  }
}
