/*
 * Fills a character summary card with stars, party cost, name, level, class icon and description
 * from a character view model.
 */
using System.Collections.Generic;
using UnityEngine;
using TalviNia;
using TalviNia.Tags;
using Lornetro;

public class PlayerBasicInfo : MonoBehaviour 
{
	[RagTag("Class_Icon")]
	UISprite classSprite;
	
	[RagTag("Cost_Label")]
	UILabel costVLabel;
	
	[RagTag("Name_Label")]
	UILabel nameVLabel;
	
	[RagTag("Level_Label")]
	UILabel levelVLabel;

	[RagTag("Desc_Label")]
	UILabel descLabel;

	[SerializeField]
	List<UISprite> stars;
	
	/// <summary>
	/// Stars are reset to OFF before the first StarLevel entries are turned ON. For example,
	/// StarLevel 3 lights indices 0 to 2. StarLevel must not exceed stars.Count.
	/// </summary>
	public void Configure(CharacterViewModel model)
	{
		Reset();
		for(int i = 0; i < model.StarLevel; i++)
		{
			stars[i].spriteName = "RS_CHAR_SZ-star-ON";
		}
		costVLabel.text = LocManager.Instance.GetSubstitutedLocString("COST_FORMAT", new string[]{"COST_NUMBER_VALUE"}, new object[]{model.PartyCost});
		nameVLabel.text = model.Name;
		levelVLabel.text = LocManager.Instance.GetSubstitutedLocString("UI_PLAYER_BASIC_INFO_LEVEL", new string[]{"UI_FIELD_CURRENT_VALUE", "UI_FIELD_MAX_VALUE"}, new object[]{model.Level, model.MaxLevel});
		// model.Class must be a valid index or key for UIConstants.classIcons.
		classSprite.spriteName = UIConstants.classIcons[model.Class];
		descLabel.text = model.Description;
	}

	/// <summary>
	/// Runs the base overload, then rewrites the level label with this model's Level and MaxLevel.
	/// The extra Reset repeats the one the base overload does.
	/// </summary>
	public void Configure(PlayerCharacterViewModel model)
	{
		Reset();
		Configure((CharacterViewModel)model);

		levelVLabel.text = LocManager.Instance.GetSubstitutedLocString("UI_PLAYER_BASIC_INFO_LEVEL", new string[]{"UI_FIELD_CURRENT_VALUE", "UI_FIELD_MAX_VALUE"}, new object[]{model.Level, model.MaxLevel});
	
	}

	void Reset()
	{
		for(int i = 0; i < stars.Count; i++)
		{
			stars[i].spriteName = "RS_CHAR_SZ-star-OFF";
		}
	}
	
}
