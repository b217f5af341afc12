/*
 * Drives a single user tile in a friends or social grid. Setup stores the UserInfo, hides the
 * badge and remove button, resizes the tile and decorates the profile, then sets the
 * social-network icon, the status buttons and labels, and the representative character view, in
 * that order. SetTileState copies the shared static panel state from BlackcombFriendsListScreen
 * and queries BlackcombSocialFriendsManager to choose which button or label to show. Button
 * handlers check the trooper limit or delete count, call the manager, and push a loading screen
 * while the request runs.
 */
using UnityEngine;
using System;
using System.Timers;
using System.Collections;

using TalviNia;
using TalviNia.Tags;

using blackcomb.common;

using online.common.services;
using online.common.services.accounts;
using online.common.services.photon;

using Lornetro;



using RemoteCharacter = online.common.services.photon.AuthenticatePhotonClientResponse;

public class BlackcombSocialListItem : MonoBehaviour
{
    [RagTag("TrooperViewElement")]
    private TrooperViewElement trooperElement;
    [RagTag("EmptyTrooperView")]
    private EmptyTrooperViewElement emptyTrooperElement;

    [RagTag("AddTrooper_Btn")]
    private GameObject addTrooperBtn;
    [RagTag("AcceptRequest_Btn")]
    private GameObject acceptBtn;
    [RagTag("Remove_Btn")]
    private GameObject removeBtn;

    // connection state
    [RagTag("Facebook")]
    private GameObject FBIcon;

    // tile state
    [RagTag("Trooper")]
    private GameObject newTrooperLabel;
    [RagTag("Pending")]
    private GameObject pendingLabel;
    [RagTag("Accepted")]
    private GameObject acceptedLabel;

    [RagTag("TroopersNotificationSprite")]
    private GameObject notificationBadge;


    [RagTag("Tile")]
    private TweenPosition tileTweener;
    [RagTag("TileBlocker")]
    private GameObject tileBlocker;
    [RagTag("PlayerInteractionButtons")]
    private TweenAlpha buttonTweener;

    [RagTag("StatusLabels")]
    private TweenAlpha labelTweener;

    [RagTag("OnlineStatus_Online")]
    private GameObject onlineStatus;
    [RagTag("OnlineStatus_Offline")]
    private GameObject offlineStatus;

    private WidgetResizer resizer;
    private StandardProfileDecorator profileDecorator;

    private const string CLOSE_POPUP = "CloseGenericPopup";
    private const string NO_SEATS_POPUP = "NoSeatAlertPopup";

    /// <summary>
    /// Set by Setup and read by every handler, none of which null-checks it, so Setup must run
    /// before any button can be used.
    /// </summary>
    public UserInfo userInfo;
    /// <summary>
    /// Copy of BlackcombFriendsListScreen.panelState taken in SetTileState; OnRemoveClick reads
    /// this cached value, so it reflects the state at the last tile refresh.
    /// </summary>
    private int panelState;

    private void Awake()
    {
        this.resizer = this.GetComponent<WidgetResizer>();
        this.profileDecorator = this.GetComponent<StandardProfileDecorator>();
    }

    public void Setup(UserInfo userInfo)
    {
        this.userInfo = userInfo;

        if (notificationBadge != null)
        {
            notificationBadge.SetActive(false);
            
        }
        
        if (removeBtn != null)
        {
            removeBtn.SetActive(false);
        }
        
        // resize item to match UIGrid cell width/height
        if (resizer != null)
        {
            resizer.Resize();
        }

        // Clears any blocker left from manage mode; tileBlocker and profileDecorator are used
        // without null checks, so the prefab must provide both.
        tileBlocker.SetActive(false);
        profileDecorator.Decorate(userInfo);
        SetSocialConnectionState();
        SetTileState();
        SetUpRepCharacter();
    }

    private void SetUpRepCharacter()
    {

        // A character view is used only when meta exists and contains the key returned for this
        // lookup; otherwise the empty placeholder shows the username.
        if (userInfo.meta != null && userInfo.meta.ContainsKey(RemoteCharacter.StopAllConnections("", 5777)))
        {
            IItemDataProvider trooperProvider = RemoteInventoryTools.GetRepCharItemDataProvider( userInfo );

            if (trooperProvider != null)
            {
                SetTrooperElementVisibility(true);
                PlayerCharacterViewModel trooperVM = new PlayerCharacterViewModel(trooperProvider);
                TrooperListElement.TrooperListElementModel model = new TrooperListElement.TrooperListElementModel(trooperVM, this.userInfo, false);
                trooperElement.Configure(model);
            }
        } else
        {
            SetTrooperElementVisibility(false);
            emptyTrooperElement.Configure(userInfo.username);
            // Sets the placeholder's first child to local position (0, 31, 0); GetChild(0)
            // requires the placeholder to have at least one child.
            emptyTrooperElement.transform.GetChild(0).localPosition = new Vector3(0, 31, 0);
        }
    }

    /// <summary>
    /// Exactly one of the two views ends up active: the trooper element when a rep character
    /// exists, the empty placeholder otherwise.
    /// </summary>
    private void SetTrooperElementVisibility(bool hasRepCharacter)
    {
        emptyTrooperElement.gameObject.SetActive(!hasRepCharacter);
        trooperElement.gameObject.SetActive(hasRepCharacter);
    }

    private void SetSocialConnectionState()
    {
        // Shows the Facebook icon only when the manager reports this user id as a Facebook friend.
        FBIcon.SetActive(Singleton<BlackcombSocialFriendsManager>.Instance.IsFbFriend(userInfo.id) );
    }

    public void SetTileState()
    {
        // Refreshes the cached panel state first so later handlers see the same value this layout
        // was built from.
        panelState = BlackcombFriendsListScreen.panelState;
        // Turns off all five status objects so that at most one is enabled below; the remove
        // button and badge are handled elsewhere.
        SetAllObjectFalse();
        // set up button
        if ( BlackcombOnlineManager.Instance.LoginUserId == userInfo.id )
        {
            // The logged-in user's own tile gets no button or label at all.
            return;
        }

        // Checks run in priority order: being a trooper wins over a sent invite, which wins over a
        // received one. Example: in panel state 1 a trooper shows Accepted, a received invite
        // shows the accept button, and a user with neither is removed from the grid; in any other
        // state a trooper shows the trooper label, a sent invite shows Pending, and anyone else
        // shows the add button.
        if ( Singleton<BlackcombSocialFriendsManager>.Instance.IsTrooper(userInfo.id) )
        {
            if ( panelState == 1 )
            {
                acceptedLabel.SetActive( true );
            } else
            {
                newTrooperLabel.SetActive( true );
            }

        }
        else if( panelState != 1 && Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteSent(userInfo.id) )
        {
            pendingLabel.gameObject.SetActive( true );
        }
        else if ( panelState == 1 && Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteReceived(userInfo.id) )
        {
            acceptBtn.SetActive(true);
        }
        else if ( panelState == 1 )
        {
            // Removes the tile from the panel-1 list entirely rather than leaving an empty tile.
            Destroy( this.gameObject ) ;
        }
        else 
        {
            addTrooperBtn.SetActive(true);
        }
    }
    

    public void SetNewTrooperLabel( bool isNew )
    {
        newTrooperLabel.SetActive( isNew );
    }

    public void SetNotificationBadge( bool isNew )
    {
        if (notificationBadge != null)
        {
            notificationBadge.SetActive(isNew);
        }

        
    }

    /// <summary>
    /// With isManaging true the tile, buttons and labels tween forward and the remove button
    /// appears after a short delay; false reverses the tweens and hides it at once. The blocker
    /// follows isManaging even when the tile has no remove button.
    /// </summary>
    public void ToggleRemoveButton(bool isManaging)
    {
        if (removeBtn != null)
        { 
            if (isManaging)
            {
                tileTweener.PlayForward();
                StartCoroutine(SetRemoveBtnTrue());
                buttonTweener.PlayForward();
                labelTweener.PlayForward();
            } else
            {
                tileTweener.PlayReverse();
                removeBtn.SetActive(false);
                buttonTweener.PlayReverse();
                labelTweener.PlayReverse();
            }
        }
        tileBlocker.SetActive(isManaging);
    }

    /// <summary>
    /// Waits 0.1 seconds of scaled time before showing the remove button, so it appears after the
    /// tile tween has started.
    /// </summary>
    IEnumerator SetRemoveBtnTrue()
    {
        yield return new WaitForSeconds( 0.1f );
        removeBtn.SetActive( true ) ;
    }


    // Invite button
    [RagTagButton("AddTrooper_Btn")]
    public void OnAddTrooperClick()
    {
        // When the manager reports the trooper list as full a popup is shown instead of sending;
        // OnAcceptClick guards accepting with the same check.
        if ( Singleton<BlackcombSocialFriendsManager>.Instance.IsFull() )
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>( RemoteCharacter.StopAllConnections("", 5057) ) ;
        } else
        {
            Singleton<BlackcombSocialFriendsManager>.Instance.SendTrooperInvitation( userInfo.id );
            // The loading screen is pushed right after the request call; nothing in this tile
            // closes it.
            PushLoadingScreen();
        }
    }

    // Accept button
    [RagTagButton("AcceptRequest_Btn")]
    public void OnAcceptClick()
    {
        if ( Singleton<BlackcombSocialFriendsManager>.Instance.IsFull() )
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>( RemoteCharacter.StopAllConnections("", 7505) ) ;
        }
        else
        {
            Singleton<BlackcombSocialFriendsManager>.Instance.AcceptInvitation( userInfo.id );
            PushLoadingScreen();
        }

    }

    // Remove button
    [RagTagButton("Remove_Btn")]
    public void OnRemoveClick()
    {

        // The three checks are separate ifs, so each one that matches starts its own action for
        // the same user.
        if ( Singleton<BlackcombSocialFriendsManager>.Instance.IsTrooper( userInfo.id ) )
        {
            OnRemoveTrooperClick();
        }

        if ( panelState == 1 && Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteReceived( userInfo.id ) )
        {
            OnDeclineClick();
        }

        if ( Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteSent( userInfo.id ) )
        {
            Singleton<BlackcombSocialFriendsManager>.Instance.CancelInvitation(userInfo.id);
            PushLoadingScreen();
        }

    }

    private void OnDeclineClick()
    {
        GenericPopupThree popup = ScreenManager.Instance.PushScreen<GenericPopupThree>( RemoteCharacter.StopAllConnections("", 6747) );
        popup.FillTemp(
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 8048) ),
            LocManager.Instance.GetSubstitutedLocString( RemoteCharacter.StopAllConnections("", 7176), new string[] { RemoteCharacter.StopAllConnections("", 6597) }, new object[] { userInfo.username } ) ,
            false,
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 9391) ),
            () =>
            {
                // decline
                Singleton<BlackcombSocialFriendsManager>.Instance.DeclineInvitation(userInfo.id);
                PushLoadingScreen();
            },
            
            false );
    }

    private void OnRemoveTrooperClick()
    {
        // Reads how many troopers the logged-in player has already removed; at or above
        // GlobalVars.MaxTrooperDeletes an informational popup is shown and no removal is offered.
        int trooperDeletes = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.trooperDeletes;

        if (trooperDeletes >= Lornetro.GlobalVars.MaxTrooperDeletes)
        {
            // do not allow delete if they have deleted the max number
            ScreenManager.Instance.PushScreen<GenericPopupThree>().Fill(
                RemoteCharacter.StopAllConnections("", 8757),
                RemoteCharacter.StopAllConnections("", 6926),
                false,
                RemoteCharacter.StopAllConnections("", 8773)
                );
            return;
        }

        GenericPopupThree popup = ScreenManager.Instance.PushScreen<GenericPopupThree>(RemoteCharacter.StopAllConnections("", 5731));
        // Only confirming this popup calls RemoveTrooper, with the user id converted through
        // Convert.ToInt64.
        popup.FillTemp( 
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 8027) ), 
            LocManager.Instance.GetSubstitutedLocString( RemoteCharacter.StopAllConnections("", 5283), new string[] { RemoteCharacter.StopAllConnections("", 7054) }, new object[] {userInfo.username} ) , 
            false, 
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 9100) ), 
            () => 
            {
                // remove
                Singleton<BlackcombSocialFriendsManager>.Instance.RemoveTrooper( Convert.ToInt64(userInfo.id) );
                PushLoadingScreen();
            },

            false
        );
    }

    [RagTagButton("Inspect")]
    public void OnRemoteInspect( )
    {
        // Inspect asks for confirmation first; on confirm it opens the inventory screen as the
        // local player when this tile is the logged-in user, otherwise as a remote player carrying
        // the id, UserInfo and this tile's profile decorator.
        GenericPopupThree popup = ScreenManager.Instance.PushScreen<GenericPopupThree>( RemoteCharacter.StopAllConnections("", 8906) );
        popup.FillTemp( 
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 6296) ).ToUpper(), 
            LocManager.Instance.GetSubstitutedLocString( RemoteCharacter.StopAllConnections("", 9824), new string[] { RemoteCharacter.StopAllConnections("", 6123) }, new object[]{userInfo.username} ), 
            false, 
            LocManager.Instance.GetLocString( RemoteCharacter.StopAllConnections("", 7019) ).ToUpper(), 
            () => 
            {
                
                if ( userInfo.id == BlackcombOnlineManager.Instance.LoginUserId ) // local player
                {
                    Singleton<ScreenTransitioner>.Instance.TransitionToScreenAndHideAll<InventoryScreen>( new InventoryScreenPayload()
                    {
                        playerType = PlayerType.LocalPlayer
                    });
                } else // remote player
                {
                    Singleton<ScreenTransitioner>.Instance.TransitionToScreenAndHideAll<InventoryScreen>( new InventoryScreenPayload() 
                    {
                        playerType = PlayerType.RemotePlayer,
                        userId = Convert.ToInt64(userInfo.id),
						userInfo = userInfo,
						profileDecorator = this.profileDecorator
                    });
                }
            } ,
            
            false );
        
    }
 

    /// <summary>
    /// Leaves removeBtn and notificationBadge alone, since Setup, ToggleRemoveButton and
    /// SetNotificationBadge manage those.
    /// </summary>
    private void SetAllObjectFalse()
    {
        addTrooperBtn.SetActive(false);
        acceptBtn.SetActive(false);
        newTrooperLabel.SetActive(false);
        pendingLabel.SetActive(false);
        acceptedLabel.SetActive(false);

    }
    
    private void PushLoadingScreen()
    {
        BentoSocialUI.PushScreen<BentoLoadingScreen>();
    }

	private void OnInspectClicked() {
		// Runs the same local-versus-remote inventory transition as OnRemoteInspect's confirm
		// callback, without the popup.
		if ( userInfo.id == BlackcombOnlineManager.Instance.LoginUserId ) {
			Singleton<ScreenTransitioner>.Instance.TransitionToScreenAndHideAll<InventoryScreen>( new InventoryScreenPayload(){
				playerType = PlayerType.LocalPlayer
			});
		} else {
			Singleton<ScreenTransitioner>.Instance.TransitionToScreenAndHideAll<InventoryScreen>( new InventoryScreenPayload(){
				playerType = PlayerType.RemotePlayer,
				userId = Convert.ToInt64(userInfo.id),
				userInfo = userInfo,
				profileDecorator = this.profileDecorator
			});
		}
	}
}
