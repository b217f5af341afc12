/*
 * Shows a page of up to twenty recommended players on a grid and keeps the page position between
 * sessions in a per-user client cache. Initialize restores the saved full list and its last start
 * index, or asks the friends manager for new recommendations when none is saved.
 * OnRecommendedFriendsReady takes a new list from the manager. Both feed
 * PopulateRecommendedFriends, which adds tiles through PopulateHelper and hands off to EndPopulate
 * to save the shown page and advance the index. A timer component triggers Refresh when it
 * expires, and the refresh button pages forward through the stored list. Awake must run before
 * Initialize because it creates the cache.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using online.common.services.photon;
using online.common.services;

using UnityEngine;

using TalviNia;
using TalviNia.Tags;
using online.client.cache;

 public class BlackcombRecommendedFriendPanel : MonoBehaviour
{
    [ RagTag( "Grid" ) ]    
    UIGrid grid;
    
    [ RagTag( "Grid" ) ]    
    TweenAlpha tweener;
    
    [ RagTag( "Grid" ) ]    
    UIScrollView scrollView;
    public GameObject socialListItem;
    
    const string RECOMMENDED_LIST = "RecommendedList";
    const string CURRENT_RECOMMENDED_LIST = "CurrentRecommendedList";
    const string MAP_NAME = "Default";
    /// <summary>
    /// Page size: both population loops stop once this many tiles have been added.
    /// </summary>
    const int FRIENDS_PER_LIST = 20;
    
    /// <summary>
    /// Full recommendation list plus the index where the next page starts; it is saved to the cache
    /// after every population.
    /// </summary>
    RecommendedList recommendedList;
    /// <summary>
    /// Last shown page, loaded from the cache by OnRecommendedFriendsReady; its users are placed
    /// ahead of any from the full list.
    /// </summary>
    RecommendedList currentRecommendedList;
    /// <summary>
    /// Counts the tiles added in the current population; tempIndex holds the list index of the most
    /// recently added one, and both are reset at the start of each population.
    /// </summary>
    int totalNum;
    int tempIndex;
    RecommendedRefreshTimer recommendedRefreshTimer;
    ClientCache _cache;
    string _cachePath;
    /// <summary>
    /// Users already shown in this population, used to skip duplicates and saved as the current
    /// page.
    /// </summary>
    System.Collections.Generic.List<UserInfo> currentList = new System.Collections.Generic.List<UserInfo>();
    
    void  Awake ()
    {
        // This same directory is deleted and recreated when a saved list cannot be read.
        _cachePath = Path.Combine(Application.persistentDataPath, ClientCache.GetSerializationPathForDirectory(AuthenticatePhotonClientResponse.StopAllConnections("", 9301))); // online_cache
        _cache = new ClientCache(BlackcombOnlineManager.Instance.LoginUserId, _cachePath, ExceptionMonitor.Instance);
        
        recommendedRefreshTimer = GetComponent<RecommendedRefreshTimer>();
        
        // Each timer expiry fetches fresh recommendations; OnDestroy removes this handler, which
        // works because delegates compare equal by target and method.
        recommendedRefreshTimer.onTimerExpired += new System.Action(this.Refresh);
    }
    
    void  OnDestroy ()
    {
        recommendedRefreshTimer.onTimerExpired -= new System.Action(this.Refresh);
    }
    
    public void  Initialize ()
    {
        
        try
        {
            recommendedList = _cache.LoadSingleObject<RecommendedList>(AuthenticatePhotonClientResponse.StopAllConnections("", 6321)); // recommendedList
        }
        catch(System.Exception e)
        {
            string msg = new System.Text.StringBuilder().Append(AuthenticatePhotonClientResponse.StopAllConnections("", 8952)).Append( e.GetType().Name ).Append(AuthenticatePhotonClientResponse.StopAllConnections("", 6084)).Append(AuthenticatePhotonClientResponse.StopAllConnections("", 5235)).Append( e).ToString();

            ExceptionMonitor.Report(msg, 4);
            // A list that fails to load is reported and the whole cache directory is cleared, so
            // recommendedList stays null and the code below requests a fresh list.
            if(Directory.Exists(_cachePath))
            {
                Directory.Delete(_cachePath, true);
                Directory.CreateDirectory(_cachePath);
            }
        }
        // A saved, non-empty list is reused instead of asking the manager again.
        if(recommendedList != null && recommendedList.recommendedFriends != null && recommendedList.recommendedFriends.Length > 0)
        {
            RecommendedList tempCache = null;
            try
            {
                tempCache = _cache.LoadSingleObject<RecommendedList>(AuthenticatePhotonClientResponse.StopAllConnections("", 7577)); // CurrentRecommendedList
            }
            catch(System.Exception e)
            {
                string msg = new System.Text.StringBuilder().Append(AuthenticatePhotonClientResponse.StopAllConnections("", 9627)).Append( e.GetType().Name ).Append(AuthenticatePhotonClientResponse.StopAllConnections("", 7949)).Append( e).ToString();
                ExceptionMonitor.Report(msg, 4);
            }
            if(tempCache != null)
            {
                // EndPopulate stores the page's start index, not the advanced one, so copying it
                // back makes the same page reappear when the panel reopens.
                recommendedList.index = tempCache.index;
                PopulateRecommendedFriends(recommendedList, null);
            }
            else
            {
                PopulateRecommendedFriends(recommendedList, null);
            }
			// The timer is started here for the reused list; the else branch starts it through
			// Refresh.
			recommendedRefreshTimer.Initialize();
        }
        else
        {
            recommendedList = new RecommendedList();
            // With nothing saved, starts from an empty list and asks the manager for
            // recommendations.
            Refresh();
        }
    }
    
    public void  Refresh ()
    {
		Singleton<BlackcombSocialFriendsManager>.Instance.RecommendFriendsFromLeaderboard();
		recommendedRefreshTimer.Initialize();
    }
    
    /// <summary>
    /// Takes the manager's latest recommendations; an empty result returns early, so the shown page
    /// and saved lists stay as they are.
    /// </summary>
    public void  OnRecommendedFriendsReady ()
    {
        UserInfo[] recommendedFriends = Singleton<BlackcombSocialFriendsManager>.Instance.GetRecommendedFriends();
        if(recommendedFriends.Length == 0)
        {
            return;
        }
        
        RecommendedList tempCache = null;
        try
        {
            tempCache = _cache.LoadSingleObject<RecommendedList>(AuthenticatePhotonClientResponse.StopAllConnections("", 5471)); // CurrentRecommendedList
        }
        catch(System.Exception e)
        {
            string msg = new System.Text.StringBuilder().Append(AuthenticatePhotonClientResponse.StopAllConnections("", 8254)).Append( e.GetType().Name ).Append(AuthenticatePhotonClientResponse.StopAllConnections("", 6073)).Append( e).ToString();
            ExceptionMonitor.Report(msg, 4);
        }
        // When a saved page exists, it becomes currentRecommendedList with its index reset, so
        // those users stay at the top ahead of the new list; otherwise the field keeps its
        // previous value. Either way the new list is read from its start.
        if(tempCache != null)
        {
            tempCache.index = 0;
            currentRecommendedList = tempCache;
            recommendedList.index = 0;
            recommendedList.recommendedFriends = recommendedFriends;
        }
        else
        {
            recommendedList.index = 0;
            recommendedList.recommendedFriends = recommendedFriends;
        }
        
        PopulateRecommendedFriends(recommendedList, currentRecommendedList);
    }
    
    public void  Reset ()
    {
        // Removes tiles for users who now have an invite sent or received or for whom IsFbFriend
        // or IsTrooper holds, the same users PopulateHelper refuses to add.
        foreach(Transform child in grid.transform)
        {
            var socialItem = child.GetComponent<BlackcombSocialListItem>();
            string userId = socialItem.userInfo.id;
            if(Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteSent(userId)
               || Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteReceived(userId)
               || Singleton<BlackcombSocialFriendsManager>.Instance.IsFbFriend(userId)
               || Singleton<BlackcombSocialFriendsManager>.Instance.IsTrooper(userId))
            {
                Destroy(child.gameObject);
            }
        }
        // The grid is flagged to lay out again and the scroll view returns to its start.
        grid.repositionNow = true;
        scrollView.ResetPosition();
    }
    
    /// <summary>
    /// Adds at most FRIENDS_PER_LIST tiles: first the saved current page in order, then the full
    /// list from its stored index, wrapping to zero once. Example: 30 entries, index 25, nothing
    /// saved: indices 25 to 29 are tried, then 0 onward until twenty tiles exist. After the wrap
    /// the loop can reach 25 to 29 again, where users already shown are skipped, and it stops at
    /// the end of the array.
    /// </summary>
    void  PopulateRecommendedFriends ( RecommendedList recommendedList ,   RecommendedList currentRecommendedList  )
    {
        // Sets the screen's panel state to this panel's value before rebuilding.
        BlackcombFriendsListScreen.SetPanelState(2);
        ClearGrid();
        totalNum = 0;
        tempIndex = 0;
        
        currentList.Clear();
        
        if(currentRecommendedList != null)
        {
            for(int i = 0; i < currentRecommendedList.recommendedFriends.Length; i++)
            {
                // Twenty tiles from the saved page alone end population early, so the full list
                // adds nothing.
                if(totalNum >= FRIENDS_PER_LIST)
                {
                    EndPopulate();
                    return;
                }
                PopulateHelper(i, currentRecommendedList.recommendedFriends[i]);
            }
        }
        
        if(recommendedList != null && recommendedList.recommendedFriends != null)
        {
            int index = recommendedList.index;
            var hasWrappedAround = false;
            while(totalNum < FRIENDS_PER_LIST)
            {
                // The first time past the end, jump back to zero; the second time, stop even if
                // fewer than twenty tiles exist.
                if(index >= recommendedList.recommendedFriends.Length && !hasWrappedAround)
                {
                    index = 0;
                    hasWrappedAround = true;
                }
                else if(index >= recommendedList.recommendedFriends.Length)
                {
                    break;  
                }
                
                PopulateHelper(index, recommendedList.recommendedFriends[index]);
                ++index;
            }
        }
        
        EndPopulate();
    }
    
    /// <summary>
    /// Adds one tile unless the user is already on this page or fails the manager checks; only an
    /// added tile counts toward the page and moves tempIndex to i.
    /// </summary>
    void  PopulateHelper ( int i ,   UserInfo friend  )
    {
        if(currentList.Contains(friend)
               || Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteSent(friend.id)
               || Singleton<BlackcombSocialFriendsManager>.Instance.IsInviteReceived(friend.id)
               || Singleton<BlackcombSocialFriendsManager>.Instance.IsFbFriend(friend.id)
               || Singleton<BlackcombSocialFriendsManager>.Instance.IsTrooper(friend.id))
        {
            return;
        }
        
        // NGUITools.AddChild instantiates the item prefab as a child of the grid.
        BlackcombSocialListItem item = NGUITools.AddChild(grid.gameObject, socialListItem).GetComponent<BlackcombSocialListItem>();
        item.name = friend.username;
        item.Setup(friend);
        totalNum++;
        tempIndex = i;
        
        currentList.Add(friend);
    }
    
    /// <summary>
    /// Saves the shown users as the current page with the full list's start index from before this
    /// population, then advances the full list. Example: a start of 5 and a last tile from index 24
    /// save a page index of 5 and a new full-list index of 25.
    /// </summary>
    void  EndPopulate ()
    {
        
        if(!currentList.IsNullOrEmpty())
        {
            RecommendedList cacheList = new RecommendedList();
            cacheList.index = recommendedList.index;
            cacheList.recommendedFriends = currentList.ToArray();
            _cache.SaveSingleObject<RecommendedList>(AuthenticatePhotonClientResponse.StopAllConnections("", 8875), cacheList); // CurrentRecommendedList
        }
        
        if(!recommendedList.recommendedFriends.IsNullOrEmpty())
        {
            // The next page begins after the last user added; when the saved page alone filled the
            // page, tempIndex comes from that loop.
            recommendedList.index = tempIndex+1;
            _cache.SaveSingleObject<RecommendedList>(AuthenticatePhotonClientResponse.StopAllConnections("", 7544), recommendedList); // recommendedList
        }
        
        grid.repositionNow = true;
    }
    
    void  ClearGrid ()
    {
        if(grid.transform.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so removing children while iterating
            // the transform does not disturb the loop.
            foreach(Transform child in grid.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Lets each tile update its own state without rebuilding the grid.
    /// </summary>
    public void  SetTileStates ()
    {
        BlackcombFriendsListScreen.SetPanelState(2);
        BlackcombSocialListItem[] socialListItems = GetComponentsInChildren<BlackcombSocialListItem> ();
        foreach (BlackcombSocialListItem socialListItem in socialListItems)     
        {
            socialListItem.SetTileState();
        }
    }

    [ RagTagButton( "Refresh_Btn" ) ]
    public void  OnRefreshBtnClick ()
    {
        // Repopulates from the full list's stored index, so each click shows the next page without
        // asking the manager.
        StartCoroutine(RefreshHelper());
        scrollView.ResetPosition();
    }
    
    IEnumerator  RefreshHelper ()
    {
        // Waits one frame before repopulating.
        yield return 0;
        PopulateRecommendedFriends(recommendedList, null);
    }
}
