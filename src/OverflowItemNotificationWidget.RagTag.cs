using blackcomb.common.services.inventory;

public partial class OverflowItemNotificationWidget
{
    // The items whose overflow the widget counts: those of a tag, or all equipment.
    public enum RagTag : long
    {
        EQUIPMENT = -1,
        CHARACTER = TagId.CHARACTER,
        TALISMAN = TagId.TALISMAN,
        SOUL = TagId.SOUL,
    }

    public RagTag itemType = RagTag.EQUIPMENT;
}
