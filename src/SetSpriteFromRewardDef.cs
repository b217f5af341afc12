using UnityEngine;

/// <summary>
/// Set sprite from reward def -- this is context sensitive to a reward def, and will set sprites that
/// are kept as children from that object.
/// </summary>
[RequireComponent(typeof(UISprite))]
public partial class SetSpriteFromRewardDef : MonoBehaviour
{
	private RewardDefContext context;						// reward def context
	private UISprite sprite;								// sprite to update

	/// <summary>
	/// Registration function on enablement of script.
	/// </summary>
	private void OnEnable()
	{
		sprite = GetComponent<UISprite>();
		context = GetComponentInParent<RewardDefContext>();
		context.DataChanged += HandleDataChanged;			// hook the event
		HandleDataChanged();
	}

	/// <summary>
	/// De-registration function on disablement of script.
	/// </summary>
	private void OnDisable()
	{
		context.DataChanged -= HandleDataChanged;			// drop event for memory efficiency
	}

	/// <summary>
	/// Test for valid data, then go ahead and update sprites.
	/// </summary>
	private void HandleDataChanged()
	{
		if (context.Data != null)
		{
			UpdateSprite();
		}
	}

	/// <summary>
	/// Update sprites based on key defined from enumeration.
	/// </summary>
	private void UpdateSprite()
	{
		switch (type)
		{
			case Type.DivisionBG:
				 if (context.Data.divisionBG != null)
				 {
					 sprite.spriteName = context.Data.divisionBG;
					 sprite.color = context.Data.isHighlighted ? Color.white : SetSpriteFromUserDef.darkDivision;
				 }
				break;
			case Type.DivisionIcon:
				 if (context.Data.divisionIcon != null)
				 {
					 sprite.spriteName = context.Data.divisionIcon;
				 }
				break;
			case Type.RomanNumber:
				 if (context.Data.romanNumber != null)
				 {
					 sprite.spriteName = context.Data.romanNumber;
					 sprite.gameObject.SetActive(true);
				 }
				 else
				 {
					 sprite.gameObject.SetActive(false);
				 }
				break;
		}
	}
}
