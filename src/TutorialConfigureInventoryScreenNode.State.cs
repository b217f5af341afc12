public partial class TutorialConfigureInventoryScreenNode
{
	/// <summary>
	/// The inventory character panel state that the node applies.
	/// </summary>
	public InventoryCharacterPanel.State setState;
}
