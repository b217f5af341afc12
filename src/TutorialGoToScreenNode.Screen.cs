public partial class TutorialGoToScreenNode
{
    /// <summary>
    /// The screens the node can send the player to, Home by default.
    /// </summary>
    public enum ScreenToGo
    {
        Home,
        World,
        Quest,
        Inventory,
        Gacha
    }

    public ScreenToGo screenToGo = ScreenToGo.Home;
}
