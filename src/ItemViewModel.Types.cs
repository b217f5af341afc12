using Lornetro;

public partial class ItemViewModel
{
    // Whose item this is: the local player's, or another player's seen remotely.
    protected PlayerType playerType = PlayerType.LocalPlayer;

    public SimLootType LootType { get; set; }

    // The sorting values of the item lists' sort buttons.
    public static class SortType
    {
        public const int Name = (int)PivotBtn.SortType.Name;
        public const int Star = (int)PivotBtn.SortType.Star;
    }
}
