public partial class InventoryListManager
{
    // No list is shown before the first DisplayList, so that one always loads.
    private InventoryItemsScrollableList.ListElementType currentListType = (InventoryItemsScrollableList.ListElementType)(-1);

    public InventoryItemsScrollableList.ListElementType CurrentListType
    {
        get { return currentListType; }
        private set { currentListType = value; }
    }
}
