/*
 * Builds the Facebook friends panel. Refresh sets the shared panel state to 3, toggles the connect
 * prompt by Facebook link status, empties the grid and, when linked, adds one
 * BlackcombSocialListItem per friend followed by an invite tile wired to the game-invite request.
 * SetTileStates re-runs each tile's layout without rebuilding the grid. HandleLinkSucceed and
 * HandleLinkFail handle the outcome of an account link attempt: success refreshes the panel and
 * shows a popup chosen by the link result, and failure shows an error popup.
 */
using UnityEngine;

using TalviNia;
using TalviNia.Tags;

using online.common.services;
using online.common.services.accounts;



using RemoteCharacter = online.common.services.photon.AuthenticatePhotonClientResponse;

public class BlackcombSocialPanel : MonoBehaviour
{

    private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors( RemoteCharacter.StopAllConnections("", 5688) ) ;

    [RagTag("Grid")]
    private UIGrid grid;

    [RagTag("AddFBFriend_Btn")]
    private GameObject addFBFriendBtn;
    [RagTag("Connect_FB_Btn")]
    private GameObject connectFBBtn;

    [RagTag("Instruction_Label")]
    private GameObject instructionLabel;
    [RagTag("LoginInstruction_Label")]
    private GameObject loginInstructionLabel;

    public GameObject socialListItem;
    public GameObject inviteFBItem;

    public void Refresh()
    {
        // Set before any tile is built, because each tile's SetTileState copies this static value
        // when it runs.
        BlackcombFriendsListScreen.SetPanelState( 3 ) ;

        bool isLoggedIn = GameAccountManager.Instance.IsLinkedWithWrapper(BentoSocial.WrapperType.Facebook);
        SetSocialPanelState( isLoggedIn );

        ClearGrid();
        if (isLoggedIn)
        {
            UserInfo[] facebookFriend = Singleton<BlackcombSocialFriendsManager>.Instance.GetAllSocialNetworkFriends();
            Populate(facebookFriend);
        }
	}

    private void ClearGrid()
    {
        // Unity defers Destroy to the end of the frame, so the old tiles are still children of the
        // grid while Populate adds the new ones.
        if ( grid.transform.childCount > 0 )
        {
            foreach(Transform child in grid.transform)
            {
                Destroy( child.gameObject );
            }
        }
    }

    private void Populate(UserInfo[] friends)
    {
        // create friend list and add it to the grid
        foreach (UserInfo userInfo in friends)
        {
            // Each tile is instantiated from the socialListItem prefab under the grid, named with
            // a fixed prefix plus the username, then set up.
            BlackcombSocialListItem item = NGUITools.AddChild(grid.gameObject, socialListItem).GetComponent<BlackcombSocialListItem>();
            item.name = RemoteCharacter.StopAllConnections("", 8271) + userInfo.username;
            item.Setup(userInfo);
        }

        // add invite button after added facebook friends
        var invteButton = NGUITools.AddChild(grid.gameObject, inviteFBItem).GetComponentInChildren<UIButton>();
        invteButton.onClick.Add(new EventDelegate(OnAddFBFriendClick));
        grid.repositionNow = true;
    }

    private void SetSocialPanelState(bool isLoggedIn)
    {
        connectFBBtn.SetActive( !isLoggedIn );
        instructionLabel.SetActive( isLoggedIn ); 
        loginInstructionLabel.SetActive( !isLoggedIn );
    }

    public void SetTileStates()
    {
        // Resets the shared panel state to 3 before each tile copies it in SetTileState.
        BlackcombFriendsListScreen.SetPanelState( 3 );

        BlackcombSocialListItem[] items = GetComponentsInChildren<BlackcombSocialListItem>();
        foreach( BlackcombSocialListItem item in items )
        {
            item.SetTileState();
        }
    }

    void OnAddFBFriendClick()
    {
        SendMessageData message = new SendMessageData(RemoteCharacter.StopAllConnections("", 9025), RemoteCharacter.StopAllConnections("", 8030), null, RemoteCharacter.StopAllConnections("", 5621));
        BentoSocial.InviteFriendsToGame( BentoSocial.WrapperType.Facebook, message );
    }

    public void HandleLinkSucceed(string accountID, LinkExternalIdentityResponse resp)
    {
        // A null response or one with no results is treated as a failure and shows the error popup
        // without refreshing.
        if ( resp == null || resp.results.Length == 0 )
        {
            BentoSocialUI.PopupOneButtonWithTitle().FillWithErrorCode( _dErr.GetString( DisplayedErrorCodes.DEC.BLSO0 ), RemoteCharacter.StopAllConnections("", 7309), RemoteCharacter.StopAllConnections("", 5376), true, RemoteCharacter.StopAllConnections("", 7206), null, false );
            return;
        }
        
        // Copies the account's username into its display name before the refresh redraws the
        // panel.
        GameAccountManager.Instance.AccountsClient.loginResponse.user.displayName = GameAccountManager.Instance.AccountsClient.loginResponse.user.username;
        Refresh();

        // show poup 
        BentoSocial.WrapperType linkType = BentoSocialWrapperExtension.GetWrapperType( resp.results[0].externalIdentity.provider ) ;
        LinkExternalIdentityResult result = resp.results[0];
        // Only Facebook links show a popup, and only for the two handled results; any other result
        // leaves just the refreshed panel.
        if ( linkType == BentoSocial.WrapperType.Facebook )
        {
            switch (result.result)
            {
                case LinkExternalIdentityResult.Result.ACCOUNT_ALREADY_IN_USE:
                    
                    // The data transfer screen is pushed only once no screen transition is
                    // running, so it never lands mid-transition.
                    ScreenManager.Instance.StartCoroutine( Coroutines.WaitForCondition( () => { return !ScreenManager.Instance.IsAnyScreenTransitioning(); }, () =>
                    {
                        BentoSocialUI.PushScreen<DataTransferScreen>().Init( BentoSocial.WrapperType.Facebook, result.existingUserWithExternalIdentity, result.saveGameDesc ) ;

                    } ) ) ;
                    break;
                    
                case LinkExternalIdentityResult.Result.SUCCESS:
                    BentoSocialUI.PopupOneButtonWithPicture().Fill(
                        RemoteCharacter.StopAllConnections("", 5407),
                        RemoteCharacter.StopAllConnections("", 9092),
                        true,
                        RemoteCharacter.StopAllConnections("", 8682),
                        () =>
                        {
                            // Closing the success popup sets the panel to its linked layout again.
                            SetSocialPanelState( true ) ;
                        } );

                    break;
            }
        }
    }

    public void HandleLinkFail(online.common.ApplicationCode appCode)
    {
		BentoSocialUI.PopupOneButtonWithTitle().FillWithErrorCode( _dErr.GetString( DisplayedErrorCodes.DEC.BLSO1 ), RemoteCharacter.StopAllConnections("", 9991), RemoteCharacter.StopAllConnections("", 8009), true, RemoteCharacter.StopAllConnections("", 6293), null, false );
    }
}
