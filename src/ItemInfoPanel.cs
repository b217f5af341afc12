/*
 * Shows a single item in a child ItemView by activating its own GameObject, and hides itself again
 * on Close.
 */
using UnityEngine;
using TalviNia.Tags;

public class ItemInfoPanel : MonoBehaviour 
{

	[RagTag("ItemView")]
	ItemView itemView;

	public void Configure(PlayerItemViewModel itemModel)
	{
		gameObject.SetActive(true);
		itemView.Configure(itemModel);
	}

	public void Configure(ItemViewModel itemModel)
	{
		gameObject.SetActive(true);
		// The two extra arguments are passed as null for a plain item model.
		itemView.Configure(itemModel, null, null);
	}

	[RagTagButton("Close_Btn")]
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
