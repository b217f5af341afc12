/*
 * Fills a UIGrid with one list item per sent invitation and per trooper from the friends manager
 * singleton, plus at most one filler item for adding a trooper. It also drives an edit mode that
 * shows remove buttons on those items. Refresh rebuilds the grid and reapplies the edit mode.
 * Reset records the ids currently shown, so the next rebuild marks only troopers missing from that
 * record as new; trooperList is the state shared between the two.
 */
using System.Collections.Generic;

using online.common.services;
using TalviNia.Tags;
using UnityEngine;

public class BlackcombTrooperPanel :
    MonoBehaviour
{
    [RagTag("Grid")]
    private UIGrid grid;
    [RagTag("Edit_Btn")]
    private GameObject editBtn;
    [RagTag("Done_Btn")]
    private GameObject doneBtn;
    [RagTag("EditModeBlocker")]
    private GameObject editBlockerObject;

    public GameObject socialListItem;
    public GameObject addTrooperItem;
    private bool isInitialized;
    private bool isEditing;
    /// <summary>
    /// Ids recorded by the last Reset; a trooper whose id is in this list is shown without the new
    /// label.
    /// </summary>
    private List<string> trooperList = new List<string>();

    public void Refresh()
    {
        ClearGrid();
        PopulateAll();
        // A hidden panel always reopens out of edit mode; a visible one keeps its mode, and
        // SetEditState below applies it to the newly created items.
        if (!gameObject.activeSelf)
        {
            isEditing = false;
        }

        SetEditState(isEditing);
    }	

    public void ClearGrid()
    {
        if (grid != null && grid.transform.childCount > 0)
        {
            foreach (Transform child in grid.transform)
            {
                Destroy(child.gameObject);
            }
        }       
    }

    private void PopulateAll()
    {
        BlackcombFriendsListScreen.SetPanelState(BlackcombFriendsListScreen.State.MyTrooper);
        PopulateFriends(Singleton<BlackcombSocialFriendsManager>.Instance.GetInvitationsSent(), Singleton<BlackcombSocialFriendsManager>.Instance.GetAllTroopers(), grid);
        PopulateEmpty();        
        grid.repositionNow = true;
    }	

    private void PopulateFriends(UserInfo[] inviteSent, UserInfo[] troopers, UIGrid grid)
    {
        // Sent invitations are added before troopers, so they come first in grid order once the
        // grid repositions.
        foreach (UserInfo invitee in inviteSent)
        {
            BlackcombSocialListItem obj = NGUITools.AddChild(grid.gameObject, socialListItem).GetComponent<BlackcombSocialListItem>();
            obj.name = nameof(obj) + invitee.username;
            obj.Setup(invitee);          
        }
        foreach (UserInfo trooper in troopers)
        {
            BlackcombSocialListItem obj = NGUITools.AddChild(grid.gameObject, socialListItem).GetComponent<BlackcombSocialListItem>();
            obj.name = nameof(obj) + "_" + trooper.username;
            obj.Setup(trooper);
            // For example, if Reset recorded ids A and B and the manager now returns troopers A, B
            // and C, only C gets the new label.
            if (trooperList.Contains(obj.userInfo.id))
            {
                // trooper already accepted
                obj.SetNewTrooperLabel(false);
            }
            else
            {
                // new trooper
                obj.SetNewTrooperLabel(true);
            }
        }
    }

    private void PopulateEmpty()
    {
        // Accepted troopers and pending sent invitations both take a slot. With 3 troopers, 1
        // invite and a maximum of 5, usedSlots is 4 and one filler item is added; only one is
        // added however many slots are free.
        int usedSlots = Singleton<BlackcombSocialFriendsManager>.Instance.trooperUserIdtoUserInfo.Count +
                        Singleton<BlackcombSocialFriendsManager>.Instance.invitationsSent.Count;
        int totalNumSlots = Singleton<BlackcombSocialFriendsManager>.Instance.GetMaxTrooperNum();
        if (usedSlots != totalNumSlots)
        {
            NGUITools.AddChild(grid.gameObject, addTrooperItem).GetComponent<BlackcombSocialListFillerItem>().Setup();
        }
    }

    public void SetEditState(bool isEditing)
    {
        if (editBtn != null)
        {
            editBtn.SetActive(!isEditing);
        }
        if (doneBtn != null)
        {
            doneBtn.SetActive(isEditing);
        }
        editBlockerObject.SetActive(isEditing);
        // The filler item has no BlackcombSocialListItem, so it is skipped.
        foreach (Transform child in grid.transform)
        {
            var item = child.GetComponent<BlackcombSocialListItem>();
            if (item != null)
            {
                child.GetComponent<BlackcombSocialListItem>().ToggleRemoveButton(isEditing);
            }
        }
        this.isEditing = isEditing;
    }

    [RagTagButton("Edit_Btn")]
    public void OnEditClick()
    {
        SetEditState(true);
    }

    [RagTagButton("Done_Btn")]
    public void OnDoneClick()
    {
        SetEditState(false);
    }

    [RagTagButton("EditModeBlocker")]
    public void OnEditModeBlockerClick()
    {
        SetEditState(false);
    }

    public void Reset()
    {
        List<string> newTrooperList = new List<string>();
        foreach (Transform child in grid.transform)
        {
            var item = child.GetComponent<BlackcombSocialListItem>();
            if (item == null) continue;
            // On the first call every item loses its new label. After that, items whose ids were
            // already recorded lose it and unknown ones keep it.
            if (!isInitialized || trooperList.Contains(item.userInfo.id))
            {
                // panel not initialized yet or invite already accepted
                item.SetNewTrooperLabel(false);
            }
            // Every item's id is recorded, sent-invitation items included, and the old list is
            // replaced rather than merged.
            newTrooperList.Add(item.userInfo.id);
        }
        trooperList = newTrooperList;
        isInitialized = true;
    }
}
