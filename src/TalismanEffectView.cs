/*
 * Fills a talisman set effect's widgets from its view model; any widget that is not assigned is
 * skipped without error.
 */
using UnityEngine;
using TalviNia.Tags;

// Class: TalismanEffectView
//
// Shows a talisman set effect: its icon, and optionally its name and description.
//
public class TalismanEffectView : MonoBehaviour
{
	[RagTag("Name_Label")]
	protected UILabel nameLabel;
	[RagTag("Desc_Label")]
	protected UILabel descriptionLabel;
	[RagTag("Item_Sprite")]
	protected UISprite sprite;

	public bool displayName = true;
	public bool displayDescription = true;

	public void Configure(TalismanEffectViewModel model)
	{
		if (nameLabel != null)
		{
			// The flag only shows or hides the label; its text is set either way.
			nameLabel.gameObject.SetActive(displayName);
			nameLabel.text = model.Name;
		}
		if (descriptionLabel != null)
		{
			descriptionLabel.gameObject.SetActive(displayDescription);
			descriptionLabel.text = model.Description;
		}
		if (sprite != null)
		{
			// The icon is always set, and no flag can hide it.
			sprite.spriteName = model.Icon;
		}
	}
}
