using TalviNia.Tags;
using UnityEngine;
using blackcomb.common.services.match;

/// <summary>
/// A row of the social points screen: a player who lent a trooper, their avatar and the points it earned.
/// </summary>
public class UserListElement : MonoBehaviour
{
    [RagTag("Name_Label")]
    private UILabel nameLabel;

    [RagTag("Points_Label")]
    private UILabel pointsLabel;

    [RagTag("Avatar_Sprite")]
    private UISprite avatarSprite;

    public void Configure(SocialPointsDto socialPointsDto)
    {
        if (nameLabel != null)
        {
            nameLabel.text = socialPointsDto.username;
        }
        if (pointsLabel != null)
        {
            pointsLabel.text = string.Format("+{0}", socialPointsDto.socialPoints);
        }
        if (avatarSprite != null && !string.IsNullOrEmpty(socialPointsDto.avatar))
        {
            avatarSprite.spriteName = socialPointsDto.avatar;
        }
    }
}
