/*
 * Shows one reward item. Configure creates an ItemView from the prefab under the content
 * transform, fills it from the model, and sets the optional name, quantity, tag and description
 * labels according to the display flags. Press and drag events this object receives are forwarded,
 * along with the element, to the handlers stored by Configure. Each Configure call adds another
 * child view.
 */
using TalviNia.Tags;
using TalviNia;
using System;

using UnityEngine;

public class RewardListElement : MonoBehaviour
{
	// CONSTANTS -------------------------------
	// VARIABLES -------------------------------
	[SerializeField] private GameObject itemViewPrefab;
	[SerializeField] private Transform content;
	[RagTag("Name_Label")] private UILabel nameLabel;
	[RagTag("Quantity_Label")] private UILabel quantityLabel;
	[RagTag("Desc_Label")] private UILabel descLabel;
	[RagTag("Tag_Label")] private UILabel tagLabel;

	public Action<bool, RewardListElement> onPressHandler;
	public Action<Vector2, RewardListElement> onDragHandler;

	private ItemView itemView;

	public ItemView ItemView { get { return itemView; } }

	public bool displayName = true;
	public bool displayQuantity = true;
	public bool displayDescription = true;
	public bool displayTag = true;

	// LIFE CYCLE METHODS ----------------------
	public void Configure(ItemViewModel model, string tag = "", Action<bool, RewardListElement> onPressHandler = null, Action<Vector2, RewardListElement> onDragHandler = null)
	{
		if(nameLabel != null)
		{
			// The name is upper-cased; when displayName is false the label stays active but its
			// text is empty.
			nameLabel.text = displayName ? model.Name.ToUpper() : string.Empty;
		}

		itemView = NGUITools.AddChild(content.gameObject, itemViewPrefab).GetComponent<ItemView>();
		itemView.transform.localScale = Vector3.one;
		itemView.transform.localPosition = Vector3.zero;

		itemView.displayDescription = false;

		if(model.LootType == LootType.Ability)
		{
			// Only ability rewards show the description, placed 100 units below the origin; other
			// loot types leave this label as it was.
			descLabel.gameObject.SafeSetActive(true);
			descLabel.transform.localPosition = new Vector3(0f, -100f, 0f);
			descLabel.text = model.Description;
		}

		itemView.displayLevel = false;
		itemView.displayName = false;
		itemView.Configure(model);

		// If a quantity label is supplied, procedurally configure the label
		if(quantityLabel != null)
		{
			// If the element isn't supposed to show the quantity, or the
			// model indicates a quantity of <= 0, hide the label
			if(displayQuantity && model.displayNumItems > 0 && model.DisplayQuantityOnLoot)
			{
				quantityLabel.enabled = true;
				quantityLabel.text = String.Format("x{0}", CurrencyOverlayScreen.FormatCurrencyString(model.displayNumItems));
			}
			else
			{
				quantityLabel.enabled = false;
			}
		}

		if(tagLabel != null)
		{
			// The tag is a localisation key; a null or empty tag, or displayTag false, gives empty
			// text.
			tagLabel.text = displayTag && !String.IsNullOrEmpty(tag) ? LocManager.Instance.GetLocString(tag) : string.Empty;
		}

		// Passing no handlers clears any handlers stored by an earlier call.
		this.onPressHandler = onPressHandler;
		this.onDragHandler = onDragHandler;
	}

	public void SetTagLabel(string label)
	{
		// Unlike Configure, this activates the label and sets the raw text without localisation.
		tagLabel.gameObject.SetActive(true);
		tagLabel.text = label;
	}

	// EVENTS ----------------------------------
	private void OnPress(bool pressed)
	{
		if(onPressHandler != null)
		{
			onPressHandler(pressed, this);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if(onDragHandler != null)
		{
			onDragHandler(delta, this);
		}
	}
}
