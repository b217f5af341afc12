public partial class TestTalismanInfoPanelNode
{
    /// <summary>
    /// The four choices for actionToTake, which defaults to Equip.
    /// </summary>
    public enum TalismanInfoPanelActions
    {
        PowerUpEquipped,
        PowerUpUnEquipped,
        Equip,
        Remove
    }

    public TalismanInfoPanelActions actionToTake = TalismanInfoPanelActions.Equip;
}
