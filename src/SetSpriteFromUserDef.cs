using UnityEngine;

/// <summary>
/// Set sprite from user def -- this is context sensitive to a user def, and will set sprites that
/// are kept as children from that object.
/// </summary>
[RequireComponent(typeof(UISprite))]
public partial class SetSpriteFromUserDef : MonoBehaviour
{
	public static readonly Color darkDivision = new Color(55f / 256f, 55f / 256f, 55f / 256f);	// Division background color when not highlighted

	private UserDefContext context;						// user def context
	private UISprite sprite;							// sprite to update

	/// <summary>
	/// Registration function on enablement of script.
	/// </summary>
	private void OnEnable()
	{
		sprite = GetComponent<UISprite>();
		context = GetComponentInParent<UserDefContext>();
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
					 sprite.color = context.Data.isHighlighted ? Color.white : darkDivision;
				 }
				break;
			case Type.Rank:
				 if (context.Data.rankIcon != null)
				 {
					 sprite.spriteName = context.Data.rankIcon;
				 }
				break;
		}
	}
}
