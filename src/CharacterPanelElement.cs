/*
 * Shows one character above the team selection buttons by putting the model's name in a label and
 * tinting the background by the character's class. Configure must run before OnClick, since it
 * stores the team slot that clicks are forwarded to.
 */
using Lornetro;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// An element in the character panel that appears above the team selection buttons.
/// </summary>
public class CharacterPanelElement : MonoBehaviour
{
    #region Exposed public properties

    [RagTag("Label")]
    private UILabel label;

    [RagTag("Char_Sprite")]
    private UISprite characterSprite;

    [RagTag("Background_Sprite")]
    private UISprite backgroundSprite;

    public CharacterViewModel CharModel
    {
        get;
        private set;
    }

    private TeamSlot playerTeamSlot; 
    #endregion

    #region Exposed public methods
    
    public void Configure(PlayerCharacterViewModel model, TeamSlot playerTeamSlot)
    {
        this.playerTeamSlot = playerTeamSlot;
        CharModel = model;
        ConfigureUI();
    }

    #endregion

    #region Private UI methods

    private void ConfigureUI()
    {
        label.text = CharModel.Name;

        SetSprite();
    }

    private void SetSprite()
    {
        // The character sprite is always blanked; only the background colour reflects the model,
        // looked up by Class in UIConstants.classColorPalette.
        characterSprite.atlas = null;
        characterSprite.spriteName = string.Empty;

		if (CharModel != null)
		{
            backgroundSprite.color = UIConstants.classColorPalette[CharModel.Class];
		}
    }

    #endregion

    /// <summary>
    /// Clicking the element acts exactly as clicking the team slot given to Configure.
    /// </summary>
    public void OnClick()
    {
        playerTeamSlot.OnClick();
    }
}
