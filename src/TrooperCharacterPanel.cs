/*
 * Takes the remote character out of another player's user info and passes its character data,
 * wrapped in a new view model, to the bound character view.
 */
using blackcomb.common.services.inspect;
using online.common.services;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// Shows the representative character of another player.
/// </summary>
public class TrooperCharacterPanel : MonoBehaviour
{
    [RagTag("CharacterView")]
    private CharacterView characterView;

    public void Setup(UserInfo userInfo)
    {
        BlackcombRemoteCharacter charInfo = RemoteInventoryTools.ExtractRemoteCharacter(userInfo);
        characterView.Configure(new PlayerCharacterViewModel(charInfo.characterData));
    }
}
