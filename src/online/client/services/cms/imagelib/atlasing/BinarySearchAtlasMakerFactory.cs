/*
 * Creates a new binary-search atlas maker of the requested square size on each call.
 */
namespace online.client.services.cms.imagelib.atlasing
{
    public class BinarySearchAtlasMakerFactory : IAtlasMakerFactory
    {
        public BinarySearchAtlasMakerFactory()
        {

        }

        public IAtlasMaker CreateAtlasMaker(int size)
        {
            return new BinarySearchAtlasMaker(size);
        }
    }
}
