/*
 * Shows the resource item and numeric price of a slot expansion on a button.
 */
using UnityEngine;
using TalviNia.Tags;

using Lornetro;

public class SlotExpansionPriceButton : MonoBehaviour 
{

	[RagTag("Cost_Label")]
	UILabel costLabel;

	public void Setup(long itemDefId, int cost)
	{

		// The item definition is built on the spot from only an id, and the long id is narrowed to
		// int.
		SimItemDefinition itemDef = new SimItemDefinition(SimDataTypes.ResourceType){id = (int)itemDefId, dataType = SimDataTypes.ResourceType};
		ItemViewModel viewModel = new ItemViewModel(itemDef, InventoryTools.ItemDefIdToSimLootType(itemDefId));

		// Needs an ItemView on the same GameObject; the two extra arguments are passed as null.
		GetComponent<ItemView>().Configure(viewModel, null, null);
		costLabel.text = cost.ToString();
	}
}
