/*
 * Character variant of the item view. It adds a class icon, a party cost label and alpha fading,
 * and hooks into the base Configure flow by overriding SetLabels, SetSprite and
 * PostLoadingTexture. After the texture arrives it greys out player characters flagged as in
 * overflow, and it can hide the name once a texture is showing.
 */
using UnityEngine;
using DG.Tweening;
using Lornetro;
using TalviNia;
using TalviNia.Tags;

/// <summary>
/// View to display a character 
/// </summary>
public class CharacterView : ItemView {

	[RagTag("Background_Sprite")]
	protected UISprite backgroundSprite;
	[RagTag("ClassIcon")]
	protected UISprite classIcon;
	[RagTag("Cost_Label")]
	protected UILabel costVLabel;
	[SerializeField]
	protected bool hideNameOnValidSprite;
	public bool displayClassIcon = true;
	public bool displayCost = true;

	public CharacterViewModel Model { get { return model as CharacterViewModel; } }
	
	/// <summary>
	/// Configure the view with a character view model.
	/// </summary>
	/// <param name="model">Model itemviewmodel.</param>
	public void Configure (CharacterViewModel model){
		base.Configure (model,null,null);
	}
	
	/// <summary>
	/// Sets the labels according to a character view model.
	/// </summary>
	protected override void SetLabels() {
		base.SetLabels ();
		// Only the level text is set here. The base SetLabels hides the label when displayLevel is
		// off, and the base Configure later writes its own level value to it.
		if (levelLabel != null && displayLevel) {
			levelLabel.text = Model.Level.ToString ();
		} else if (levelLabel != null) {
			levelLabel.gameObject.SetActive (false);
		}
		if (costVLabel != null && displayCost) {
			costVLabel.gameObject.SafeSetActive(true);
			costVLabel.text = LocManager.Instance.GetSubstitutedLocString("FMT_Ui_Character_PartyCost", new string[] { "TXT_Ui_Character_PartyCost" }, 
			                                                              new object[] { Model.PartyCost },true);
		} else if (costVLabel != null) {
			// The cost text is filled even while the label is hidden, so it is ready if the label
			// is switched on later.
			costVLabel.gameObject.SafeSetActive(false);
			costVLabel.text = LocManager.Instance.GetSubstitutedLocString("FMT_Ui_Character_PartyCost", new string[] { "TXT_Ui_Character_PartyCost" }, 
			                                                              new object[] { Model.PartyCost },true);
		} 
	}

	public void Fade(float from, float to, float fadeTime){
		// Tweens the alpha of the widget cached in the base Awake from the from value to the to
		// value over fadeTime seconds.
		DOTween.To((x) => widget.alpha = x, from, to, fadeTime);
	}
	
	/// <summary>
	/// Sets the sprite with class and character classification.
	/// </summary>
	protected override void SetSprite() {
		if (classIcon!=null && displayClassIcon) {
			classIcon.gameObject.SetActive (true);
			classIcon.spriteName = UIConstants.classIcons[Model.Class];
		} else if (classIcon != null){
			classIcon.gameObject.SetActive (false);
			classIcon.spriteName = UIConstants.classIcons[Model.Class];
		}
		base.SetSprite ();
	}

	protected override void PostLoadingTexture() {
		PlayerCharacterViewModel playermodel = Model as PlayerCharacterViewModel;
		// Desaturation requires a player character model that is in overflow. Any other model gets
		// the default shader back, which undoes earlier greying when the view is reused.
		if(texture != null && playermodel!= null && playermodel.IsInOverflow) {
			Desaturate(true);
		} else {
			Desaturate(false);
		}
		if (hideNameOnValidSprite && texture.mainTexture!=null){
			nameLabel.gameObject.SetActive(false);
		}
		base.PostLoadingTexture ();
	}


}
