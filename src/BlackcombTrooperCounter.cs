/*
 * Shows how many trooper slots are in use against the maximum, counting both current troopers and
 * sent invitations, and opens an info popup from its button. The label is only written in Refresh,
 * so Refresh must be called again whenever those counts change.
 */
using UnityEngine;

using TalviNia;
using TalviNia.Tags;

using RemoteCharacter = online.common.services.photon.AuthenticatePhotonClientResponse;

public class BlackcombTrooperCounter : MonoBehaviour
{
    [RagTag("TrooperCountLabel")]
    private UILabel trooperCountLabel;

    [RagTag("Info_Btn")]
    private GameObject infoButton;
    private const string INFO_POPUP = "FriendsScreenInfoPopup";

    public void Refresh()
    {
        // Pending sent invites count as used slots: 3 troopers and 2 sent invites against a
        // maximum of 10 give a current count of 5 against 10.
        int currentUserCount = Singleton<BlackcombSocialFriendsManager>.Instance.trooperUserIdtoUserInfo.Count + Singleton<BlackcombSocialFriendsManager>.Instance.invitationsSent.Count;
        int maxUserCount = Singleton<BlackcombSocialFriendsManager>.Instance.GetMaxTrooperNum();

        trooperCountLabel.text = LocManager.Instance.GetSubstitutedLocString( RemoteCharacter.StopAllConnections("", 8831), new string[] { RemoteCharacter.StopAllConnections("", 5669), RemoteCharacter.StopAllConnections("", 9796) }, new object[] { currentUserCount, maxUserCount }
            ).ToUpper();
    }

    [RagTagButton("Info_Btn")]
    public void OnInfoButtonClick()
    {
        GenericPopupThree popup = ScreenManager.Instance.PushScreen<GenericPopupThree>( RemoteCharacter.StopAllConnections("", 7660));
        popup.FillTemp( 
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 6492) ).ToUpper(), 
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 9745)), 
            true,
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 7590)),
            null,
            false
        );
    }
}
