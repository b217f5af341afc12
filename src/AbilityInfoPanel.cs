using System.Collections.Generic;
using UnityEngine;

// Class: AbilityInfoPanel
//
// The details of an ability picked on the skills tab: its name, description
// and, for a character's ability, what each of its levels does.
//
public class AbilityInfoPanel : MonoBehaviour
{
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UILabel levelsLabel;
    [SerializeField]
    private UISprite iconSprite;

    public void Configure(AbilityViewModel abilityModel)
    {
        gameObject.SetActive(true);
        if (nameLabel != null)
            nameLabel.text = abilityModel.Name;
        if (descriptionLabel != null)
            descriptionLabel.text = abilityModel.Description;
        if (iconSprite != null)
            iconSprite.spriteName = abilityModel.Icon;
        if (levelsLabel != null)
            levelsLabel.text = string.Empty;
    }

    public void Configure(CharacterAbilityViewModel abilityModel)
    {
        Configure((AbilityViewModel)abilityModel);
        if (levelsLabel != null)
        {
            List<string> levels = abilityModel.GetLevelDescription(abilityModel.Level);
            levelsLabel.text = string.Join("\n", levels.ToArray());
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
