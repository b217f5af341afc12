using Lornetro;

internal partial class ItemUpgradeModelComponent
{
	// The growth curves (by star level) of the item's kind: character or talisman rank data.
	private SimDataTypes rankDataType;
}
