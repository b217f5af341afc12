using Lornetro;

public partial class ItemViewModel
{
    // Whose item this is: the local player's, or another player's seen remotely.
    protected PlayerType playerType = PlayerType.LocalPlayer;

    public SimLootType LootType { get; set; }
}
