using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// A small icon in the top left portrait panel of a Battle.
/// This icon is selectable and will show additional details about the Passive on mouse hover
/// </summary>
public class CharacterStatusElement : MonoBehaviour {

    [RagTag("Title_Label")]
    private UILabel titleLabel;

    [RagTag("Effect_Icon")]
    private UISprite effectIcon;

    [RagTag("Mod_Icon")]
    private UISprite modIcon;
    
    [RagTag("Description_Label")]
    private UILabel descriptionLabel;

    /// <summary>
    /// Sets up the element's icon and label content.
    /// </summary>
    /// <param name="spriteName">Sprite Name</param>
    /// <param name="description">Status Effect Description</param>
    /// <param name="title">Title of the Status Effect</param>
    public void Configure(string spriteName, string description, string title) {
        effectIcon.spriteName = spriteName;
        modIcon.spriteName = spriteName;
        descriptionLabel.text = description;
        titleLabel.text = title.ToUpper();
    }
}
