/*
 * Lists the friend invitations the player has received as tiles in a grid, with an edit mode that
 * shows a remove button on every tile. Refresh rebuilds the tiles from the friends manager and
 * reapplies the edit state. Reset drops tiles whose invitation is gone, badges those not seen
 * before and saves the shown ids to a per-user cache as seen. The Edit, Done and blocker buttons
 * all switch edit mode through SetEditState, which also records the mode for the next Refresh.
 */
using System.IO;
using System.Linq;
using online.common.services.photon;
using online.common.services;

using UnityEngine;

using TalviNia;
using TalviNia.Tags;
using online.client.cache;

 public class BlackcombRequestPanel : MonoBehaviour
{
    [ RagTag( "Grid" ) ]    
    UIGrid grid;
    
    [ RagTag( "Instruction_Label" ) ]    
    GameObject instructionLabel;
    
    [ RagTag( "NoFriendsInstruction_Label" ) ]    
    GameObject noFriendsInstructionLabel;
    
    [ RagTag( "Edit_Btn" ) ]    
    GameObject editBtn;
    
    [ RagTag( "Done_Btn" ) ]    
    GameObject doneBtn;
    
    [ RagTag( "EditModeBlocker" ) ]    
    GameObject editBlockerObject;
    public GameObject socialListItem;
    
    const string NEW_REQUESTS_LIST = "NewRequestsList";
    /// <summary>
    /// Current edit mode, kept across Refresh calls while the panel stays active.
    /// </summary>
    bool isEditing;
    ClientCache _cache;
    
    void  Awake ()
    {
        
        var cachePath = Path.Combine(Application.persistentDataPath, ClientCache.GetSerializationPathForDirectory(AuthenticatePhotonClientResponse.StopAllConnections("", 9236))); // online_cache
        var userId = BlackcombOnlineManager.Instance.LoginUserId;
        // Per-user cache that holds the ids of invitations already seen.
        _cache = new ClientCache(userId, cachePath, ExceptionMonitor.Instance);
    }
    
    public void  Refresh ()
    {
        
        SetInstructionLabel(Singleton<BlackcombSocialFriendsManager>.Instance.invitationsReceived.Count > 0);
        ClearGrid();
        Populate(Singleton<BlackcombSocialFriendsManager>.Instance.GetInvitationsReceived());
        // A hidden panel leaves edit mode and reopens out of it; the mode is then applied to the
        // newly created tiles.
        if(!gameObject.activeSelf)
        {
            isEditing = false;
        }
        SetEditState(isEditing);
    }
    
    /// <summary>
    /// Exactly one of the two instruction labels is shown, depending on whether any invitation was
    /// received.
    /// </summary>
    void  SetInstructionLabel ( bool hasInvitations  )
    {
        instructionLabel.SetActive(hasInvitations);
        noFriendsInstructionLabel.SetActive(!hasInvitations);
    }

    void  ClearGrid ()
    {
        if(grid.transform.childCount > 0)
        {
            foreach(Transform child in grid.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
    
    void  Populate ( UserInfo[] requests  )
    {
        
        // Adds one tile per request in the order the manager returns them, with no cap.
        BlackcombFriendsListScreen.SetPanelState(1);
        foreach(UserInfo request in requests)
        {
            BlackcombSocialListItem item = NGUITools.AddChild(grid.gameObject, socialListItem).GetComponent<BlackcombSocialListItem>();
            item.name = request.username;
            item.Setup(request);
        }
        grid.repositionNow = true;
    }
    
    /// <summary>
    /// Updates the labels and each tile's state without rebuilding, then lays out the grid again.
    /// </summary>
    public void  SetTileStates ()
    {
        SetInstructionLabel(Singleton<BlackcombSocialFriendsManager>.Instance.invitationsReceived.Count > 0);
        BlackcombFriendsListScreen.SetPanelState(1);
        BlackcombSocialListItem[] socialListItems = GetComponentsInChildren<BlackcombSocialListItem> ();
        foreach (BlackcombSocialListItem socialListItem in socialListItems)     
        {
            socialListItem.SetTileState();
        }
        grid.repositionNow = true;
    }
    
    public void  Reset ()
    {
   
        // Get all the invites already seen by the player
        SetInstructionLabel (Singleton<BlackcombSocialFriendsManager>.Instance.invitationsReceived.Count > 0);
        // Ids recorded as seen by the previous Reset; null is treated as nothing seen.
        string[] seeninvites = _cache.LoadStringArray(AuthenticatePhotonClientResponse.StopAllConnections("", 9201)); // seenInvites
        // Sized for every tile, so slots for tiles removed below stay null. Example: three tiles
        // with one invitation gone saves two ids and one null.
        string[] newseeninvites = new string[grid.transform.childCount];
        int insertidx = 0;
        
        foreach(Transform child in grid.transform)
        {
            var socialItem = child.GetComponent<BlackcombSocialListItem>();
            if (Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteReceived(socialItem.userInfo.id))
            {
                if (seeninvites != null && seeninvites.Contains (socialItem.userInfo.id))
                {
                    child.name = socialItem.userInfo.username;
                    socialItem.SetNotificationBadge(false);
                }
                else
                {
                    // Unseen invitations get a badge and a changed object name; their ids are
                    // still recorded below, so the badge shows only until the next Reset.
                    child.name = AuthenticatePhotonClientResponse.StopAllConnections("", 6557) + socialItem.userInfo.username; // _
                    socialItem.SetNotificationBadge(true);
                }
                newseeninvites[insertidx] = socialItem.userInfo.id;
                insertidx++;
            }
            else
            {
                Destroy(child.gameObject);
            }
            
        }
       // Overwrites the seen list with only the invitations still shown.
       _cache.SaveStringArray(AuthenticatePhotonClientResponse.StopAllConnections("", 6827), newseeninvites); // seenInvites
        grid.repositionNow = true;
    }
    
    [ RagTagButton( "Edit_Btn" ) ]
    public void  OnEditClick ()
    {
        SetEditState (true);
    }
    
    [ RagTagButton( "Done_Btn" ) ]
    public void  OnDoneClick ()
    {
        SetEditState(false);
    }
    
    [ RagTagButton( "EditModeBlocker" ) ]
    public void  OnEditModeBlockerClick ()
    {
        SetEditState(false);
    }
    
    /// <summary>
    /// The Edit and Done buttons are swapped and may be absent; the blocker and every tile's remove
    /// button follow the mode. The parameter hides the field, so the field is set through this.
    /// </summary>
    public void  SetEditState ( bool isEditing  )
    {
        if(editBtn != null)
        {
            editBtn.SetActive(!isEditing);
        }
        if(doneBtn != null)
        {
            doneBtn.SetActive(isEditing);
        }
        editBlockerObject.SetActive(isEditing);
        
        foreach(Transform child in grid.transform)
        {
            child.GetComponent<BlackcombSocialListItem>().ToggleRemoveButton(isEditing);
        }
        
        this.isEditing = isEditing;
    }
}
