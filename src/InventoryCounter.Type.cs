public partial class InventoryCounter
{
    /// <summary>
    /// The lowercase enum type nests in InventoryCounter; CHARACTER is zero and TALISMAN is one.
    /// </summary>
    public enum type
    {
        CHARACTER,
        TALISMAN,
    }
}
