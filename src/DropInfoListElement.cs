using Lornetro;
using TalviNia.Tags;

// Class: DropInfoListElement
//
// One item of the drop info popup: its Data is the item id, and it shows the item's definition.
//
public class DropInfoListElement : ScrollableListElement
{
	[RagTag("Item_View")]
	private ItemView itemView;

	[RagTag("Name_Label")]
	private UILabel nameLabel;

	public override void Configure()
	{
	}

	public void Configure(SimItemDefinition itemDef)
	{
		gameObject.SetActive(itemDef != null);
		if (itemDef == null)
		{
			return;
		}

		ItemViewModel viewModel = new ItemViewModel(itemDef, -1);
		if (itemView != null)
		{
			itemView.Configure(viewModel);
		}
		if (nameLabel != null)
		{
			nameLabel.text = viewModel.Name;
		}
	}
}
