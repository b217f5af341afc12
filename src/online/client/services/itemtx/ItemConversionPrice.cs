/*
 * Holds an item definition id together with a quantity.
 */
namespace online.client.services.itemtx
{
    public class ItemConversionPrice
    {
        public long itemDefId;
        public int quantity;
    }
}
