/*
 * Renders one ability in an NGUI widget. Configure stores the model, then SetLabels fills or hides
 * the name, description and cost labels by their display flags, and SetSprite loads the icon
 * texture asynchronously. The loaded result arrives in OnLoadedTextureAction, which records the
 * requested path in localTexturePath so that a later SetSprite for the same icon skips reloading.
 * The character overload runs the base Configure first and only then decides on the level label,
 * so that label stays hidden unless it is shown there.
 */
using UnityEngine;
using Lornetro;
using TalviNia.Tags;
using online.common.services.photon;

public class AbilityView : MonoBehaviour {

	[RagTag("Ability_Sprite")]
	UISprite abilitySprite;
	[RagTag("Ability_Texture")]
	UITexture abilityTexture;
	[RagTag("Name_Label")]
	UILabel nameLabel;
	[RagTag("Description_Label")]
	UILabel descriptionLabel;
	[RagTag("Level_Label")]
	UILabel levelLabel;
	[RagTag("Cost_Label")]
	UILabel costLabel;
	[RagTag("Loading_Icon")]
	protected GameObject loadingSprite;
	[RagTag("Border_Sprite")]
	UISprite borderSprite;
	public bool displayName;
	public bool displayDescription;
	public bool displayRequirements;
	public bool displayLevel;
	public bool displayCost;
	
	AbilityViewModel aModel;
	string localTexturePath = string.Empty;

	/// <summary>
	/// Each channel is 60/255, about 0.24, so tinting with this colour darkens the icon to roughly
	/// a quarter of its brightness.
	/// </summary>
	Color disabledColor = new Color (60f/255f,60f/255f,60f/255f);
	Color defaultColor = Color.white;
	
	string AbilityTexturePath{
		get{
			// Folder prefix for the icon. SetSprite appends aModel.Icon to it to form the full
			// asset path, which also serves as the cache key.
			return AuthenticatePhotonClientResponse.StopAllConnections("", 6577) + aModel.IconPath;
		}
	}
	
	public void Configure (AbilityViewModel abilityModel){
		aModel = abilityModel;
		levelLabel.gameObject.SetActive(false);
		SetLabels ();
		SetSprite ();
	}

	public void Configure (CharacterAbilityViewModel abilityModel){
		Configure(abilityModel as AbilityViewModel);
		// The level appears only for ACTIVE abilities and only when displayLevel is set.
		if(displayLevel && abilityModel.AbilityType == AbilityViewModel.Type.ACTIVE){
			levelLabel.gameObject.SetActive(true);
			levelLabel.text = abilityModel.Level.ToString();
		}else{
			levelLabel.gameObject.SetActive(false);
		}
	}

	public void SetLabels (){
		if(nameLabel != null && displayName){
			nameLabel.gameObject.SetActive( true );
			nameLabel.text = aModel.Name;
		}else if (nameLabel != null){
			nameLabel.gameObject.SetActive( false );
		}
		if (descriptionLabel != null && displayDescription){
			descriptionLabel.gameObject.SetActive( true );
			descriptionLabel.text = aModel.Description;
		}else if(descriptionLabel != null){
			descriptionLabel.gameObject.SetActive( false );
		}
		if(costLabel != null && displayCost){
			costLabel.gameObject.SetActive( true );
			costLabel.text = aModel.Cost.ToString ();
		}else if (costLabel != null){
			costLabel.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Desaturates the layout and tints the cost label.
	/// </summary>
	/// <param name="disabled">If set to <c>true</c> disabled.</param>
	public void DisabledLayout (bool disabled = true){
		if (disabled) {
			abilitySprite.color = disabledColor;
			abilityTexture.color = disabledColor;
			if(borderSprite != null){
				borderSprite.color = disabledColor;
			}
		} else {
			abilitySprite.color = defaultColor;
			abilityTexture.color = defaultColor;
			if(borderSprite != null){
				borderSprite.color = defaultColor;
			}
		}
		if(costLabel != null && displayCost && disabled){
			costLabel.color = Color.red;
		}else if(costLabel != null && displayCost && !disabled){
			costLabel.color = Color.white;
		}
	}
	
	public void SetSprite() {
		abilitySprite.gameObject.SetActive(false);
		abilityTexture.gameObject.SetActive(false);
		loadingSprite.SafeSetActive(true);
		// Both visuals stay hidden behind the loading icon until a texture is ready. The cache
		// check compares the last loaded path with the current one, so reconfiguring with the same
		// icon reuses the texture already assigned instead of requesting it again.
		if (string.IsNullOrEmpty(localTexturePath) || localTexturePath.CompareTo(AbilityTexturePath + aModel.Icon) != 0) {
			loadingSprite.SafeSetActive(true);
			Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(AbilityTexturePath + aModel.Icon, OnLoadedTextureAction, null);
		} else {
			loadingSprite.SafeSetActive(false);
			abilityTexture.gameObject.SetActive(true);
		}
	}
	
	public void OnLoadedTextureAction(string path, Object obj) {
		// Unity's overloaded equality treats a destroyed component as null, so a load that
		// finishes after the view was destroyed is dropped.
		if(this == null) { return; }
		localTexturePath =  AbilityTexturePath + aModel.Icon;
		if (localTexturePath == path) {
			loadingSprite.SafeSetActive(false);
			abilityTexture.mainTexture = obj as Texture;
			abilityTexture.gameObject.SetActive(true);
		}
	}
	
}
