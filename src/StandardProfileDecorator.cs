/*
 * Sets the name label to the display name, or to the username when the display name is null or
 * empty, and sets the country label to the country code; a null user does nothing and a missing
 * label is skipped.
 */
using online.common.services;
using TalviNia.Tags;
using UnityEngine;

// Class: StandardProfileDecorator
//
// Fills a player's profile card: the player's name and country.
//
public class StandardProfileDecorator : MonoBehaviour
{
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UILabel countryLabel;

    public void Decorate(UserInfo userInfo)
    {
        if (userInfo == null)
        {
            return;
        }
        if (nameLabel != null)
        {
            nameLabel.text = string.IsNullOrEmpty(userInfo.displayName) ? userInfo.username : userInfo.displayName;
        }
        if (countryLabel != null)
        {
            countryLabel.text = userInfo.countryCode;
        }
    }
}
