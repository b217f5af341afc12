/*
 * Data contract for one item: its ids, level, quantity, slot placement, destroyed flag, meta
 * string and a read-only local flag.
 */
namespace blackcomb.common
{
    public interface IItemDataProvider
    {
        long Id { get; set; }

        int Level { get; set; }

        int Quantity { get; set; }

        long ItemDef_Id { get; set; }

        long ItemSlot_Sequence { get; set; }

        long? ItemSlot_Id { get; set; }

        bool IsDestroyed { get; set; }

        string Meta { get; set; }

        bool IsLocal { get; }
    }
}
