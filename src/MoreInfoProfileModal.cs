/*
 * Profile modal for another user that shows their profile, a representative character and the
 * buttons matching the local user's trooper relationship with them. Awake finds the decorator that
 * Setup then uses, and Setup also drives the button state and the character panel. Each action
 * button either calls the friends manager directly or pushes a confirmation popup whose callback
 * calls it, and then pushes a BlockingScreen. Setup removes that BlockingScreen when it is the top
 * screen. OnReturn re-reads the user from the manager to pick up changes made while another screen
 * was on top.
 */
using blackcomb.common.services.hash;
using online.common.services;
using online.common.services.photon;

using TalviNia;
using TalviNia.Tags;
using UnityEngine;

public class MoreInfoProfileModal : RagTagScreen
{
    [RagTag("Add Trooper")]
    private UIButton addTrooperBtn;
    [RagTag("Cancel")]
    private GameObject cancelRequestBtn;
    [RagTag("Remove Trooper")]
    private GameObject removeTrooperBtn;
    [RagTag("Accept")]
    private GameObject acceptBtn;
    [RagTag("Decline")]
    private GameObject declineBtn;
    [RagTag("TrooperCharacterPanel")]
    private TrooperCharacterPanel trooperCharacterPanel;
    
    private StandardProfileDecorator profileDecorator;
    private UserInfo userInfo;
    /// <summary>
    /// Screen keys for the one-button popups shown when no trooper slot is free.
    /// </summary>
    private const string CLOSE_POPUP = "CloseGenericPopup";
    private const string NO_SEATS_POPUP = "NoSeatAlertPopup";

    public override void Awake()
    {
        base.Awake();
        profileDecorator = GetComponentInChildren<StandardProfileDecorator>();
    }

    public void Setup(UserInfo userInfo)
    {
        this.userInfo = userInfo;
        profileDecorator.Decorate(userInfo);
        SetButtonState();
        SetupRepCharacter();

        // Clears the BlockingScreen pushed by PushLoadingScreen once the modal is set up again; if
        // any other screen is on top, nothing is popped.
        if (ScreenManager.Instance.GetTopScreen() is BlockingScreen)
        {
            ScreenManager.Instance.PopScreen<BlockingScreen>();
        }
    }

    public override void OnReturn(UIScreen screen)
    {
        base.OnReturn(screen);

        UserInfo userInfoCheck = null;
        // The trooper dictionary is keyed by a long, so the string id is converted, and a
        // non-numeric id makes Convert.ToInt64 throw a FormatException. The lookup only finds
        // users who are currently troopers.
        Singleton<BlackcombSocialFriendsManager>.Instance.trooperUserIdtoUserInfo.TryGetValue(System.Convert.ToInt64(userInfo.id), out userInfoCheck);
        if (userInfoCheck == null)
        {
            // We may get into this if the user who is inspecting removes the other user while inspecting
            return;
        }

        // Compares a hash of one meta entry in the fresh data with that of the held data. When
        // they differ, the fresh data replaces the held data and Setup runs again, redrawing the
        // profile, buttons and character.
        if (BlackcombXxHashEx.Hash(userInfoCheck.meta[AuthenticatePhotonClientResponse.StopAllConnections("", 8760)]) != BlackcombXxHashEx.Hash(userInfo.meta[AuthenticatePhotonClientResponse.StopAllConnections("", 5115)]))
        {
            // We may get into this if the user who is inspecting upgrades/switches the rep character while inspecting
            userInfo = userInfoCheck;
            Setup(userInfo);
        }       
    }

    private void SetupRepCharacter()
    {
        // Without meta, or without the required entry, the character panel is left as it was.
        if (userInfo.meta == null || !userInfo.meta.ContainsKey(AuthenticatePhotonClientResponse.StopAllConnections("", 9110))) return;

        trooperCharacterPanel.Setup(userInfo);
    }

    public void SetButtonState()
    {
        // Every button is hidden first, so only the branch chosen below shows anything, and the
        // logged-in user's own profile ends with no buttons.
        SetAllObjectsFalse();

        if (BlackcombOnlineManager.Instance.LoginUserId == userInfo.id) { return; }
        
        // The checks run in priority order: trooper, then invite sent, then invite received, then
        // none of these, so only one set of buttons shows.
        if (Singleton<BlackcombSocialFriendsManager>.Instance.IsTrooper(userInfo.id))
        {
            // display remove trooper
            removeTrooperBtn.SetActive(true);
        }
        else if (Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteSent(userInfo.id))
        {
            // display cancel button
            cancelRequestBtn.SetActive(true);
        }
        else if (Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteReceived(userInfo.id))
        {
            // accept & decline
            acceptBtn.SetActive(true);
            declineBtn.SetActive(true);
        }
        else
        {
            addTrooperBtn.gameObject.SetActive(true);
            // The add button is re-enabled as well as shown.
            addTrooperBtn.isEnabled = true;
        }
    }

    public void OnSendGiftClick()
    {
        Debug.Log("sending gift to: " + userInfo.username);
    }

    public void OnSendMessageClick()
    {
        Debug.Log("sending message to: " + userInfo.username);
    }

    public void OnTrooperQuestClick()
    {
        Debug.Log("onTrooperQuest");
    }

    [RagTagButton("Inspect")]
    public void OnInspectClick()
    {
        InspectPlayer(userInfo);
    }

    public static void InspectPlayer(UserInfo userInfo)
    {
        // The logged-in user's own profile opens the inventory as the local player; any other
        // user's opens it as a remote player, with the numeric id and the user data.
        if (userInfo.id == BlackcombOnlineManager.Instance.LoginUserId)
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToScreenAndHideAll<InventoryScreen>(new InventoryScreenPayload { playerType = PlayerType.LocalPlayer });
        }
        else
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToScreenAndHideAll<InventoryScreen>(
                new InventoryScreenPayload()
                {
                    playerType = PlayerType.RemotePlayer,
                    userId = System.Convert.ToInt64(userInfo.id),
                    userInfo = userInfo
                });
        }
    }

    [RagTagButton("Close Modal")]
    public void OnCloseModalClick()
    {
        ScreenManager.Instance.PopScreen<MoreInfoProfileModal>();
    }

    [RagTagButton("Accept")]
    public void OnAcceptClick()
    {
        // When no slot is free, nothing is sent and no BlockingScreen is pushed; only the popup
        // appears.
        if (Singleton<BlackcombSocialFriendsManager>.Instance.IsFull())
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>(CLOSE_POPUP);
            return;
        }

        Singleton<BlackcombSocialFriendsManager>.Instance.AcceptInvitation(userInfo.id);
        PushLoadingScreen();
    }

    [RagTagButton("Decline")]
    public void OnDeclineClick()
    {
        // Nothing changes until the popup's action button runs DeclineInvitation; the cancel label
        // is on the dismissing button.
        string clossBtn = LocManager.Instance.GetLocString("REBEL_BTN_CANCEL");
        string message = LocManager.Instance.GetSubstitutedLocString("NTEXT_MSG_YOU_ARE_REJECTING_THE_FRIEND_REQUEST_FROM_S", new[] { "USERNAME" }, new object[] { userInfo.username });
        string button = LocManager.Instance.GetLocString("REBEL_BTN_DECLINE");
        GenericPopupThree popup = ScreenManager.Instance.PushScreen<GenericPopupThree>("DeclineInvitePopup");
        popup.FillTemp(clossBtn, message, false, button, DeclineInvitation);
    }

    private void DeclineInvitation()
    {
        Singleton<BlackcombSocialFriendsManager>.Instance.DeclineInvitation(userInfo.id);
        PushLoadingScreen();
    }

    [RagTagButton("Add Trooper")]
    public void OnAddTrooperClick()
    {
        // The same slot check as accepting, but with the no-seats popup key.
        if (Singleton<BlackcombSocialFriendsManager>.Instance.IsFull())
        {
            {
                ScreenManager.Instance.PushScreen<GenericPopupOne>(NO_SEATS_POPUP);
                return;
            }
        }
                
        Singleton<BlackcombSocialFriendsManager>.Instance.SendTrooperInvitation(userInfo.id);
        PushLoadingScreen();
    }

    [RagTagButton("Remove Trooper")]
    public void OnRemoveTrooperClick()
    {
        // Removal only happens through the confirmation popup's RemoveTrooper callback.
        string clossBtn = LocManager.Instance.GetLocString("REBEL_BTN_CANCEL");
        string message = LocManager.Instance.GetSubstitutedLocString("NTEXT_MSG_ARE_YOU_SURE_YOU_WANT_TO_REMOVE_S_FROM_YOUR_TROOPERS_LIST", new[] { "USERNAME" }, new object[] { userInfo.username });
        string button = LocManager.Instance.GetLocString("REBEL_BTN_REMOVE");
        GenericPopupThree popup = ScreenManager.Instance.PushScreen<GenericPopupThree>("RemoveTrooperPopup");
        popup.FillTemp(clossBtn, message, false, button, RemoveTrooper);
    }

    private void RemoveTrooper()
    {
        // The manager's RemoveTrooper takes the numeric id, unlike the other manager calls here,
        // which take the string.
        Singleton<BlackcombSocialFriendsManager>.Instance.RemoveTrooper(System.Convert.ToInt64(userInfo.id));
        PushLoadingScreen();
    }

    [RagTagButton("Cancel")]
    public void onCancelRequestClick()
    {
        // Here the close label is on the dismissing button and the cancel label is on the action
        // button that runs CancelRequest.
        string closeBtn = LocManager.Instance.GetLocString("REBEL_BTN_CLOSE");
        string message = LocManager.Instance.GetSubstitutedLocString("NTEXT_MSG_YOU_ARE_CANCELING_YOUR_FRIEND_REQUEST_TO_S", new string[] { "USERNAME" }, new object[] { userInfo.username });
        string button =LocManager.Instance.GetLocString("REBEL_BTN_CANCEL");
        GenericPopupThree popup = ScreenManager.Instance.PushScreen<GenericPopupThree>("CancelTrooperInvitePopup");
        popup.FillTemp(closeBtn, message, false, button, CancelRequest);
    }

    private void CancelRequest()
    {
        Singleton<BlackcombSocialFriendsManager>.Instance.CancelInvitation(userInfo.id);
        PushLoadingScreen();
    }

    private void SetAllObjectsFalse()
    {
        addTrooperBtn.gameObject.SetActive(false);
        cancelRequestBtn.SetActive(false);
        removeTrooperBtn.SetActive(false);
        acceptBtn.SetActive(false);
        declineBtn.SetActive(false);
    }

    private void PushLoadingScreen()
    {
        // Setup pops this screen again when it is on top.
        ScreenManager.Instance.PushScreen<BlockingScreen>();
    }
}
