/*
 * Searches players by text and shows up to twenty results as tiles in a grid. Submitting the input
 * passes its text to the friends manager; OnSearchComplete then rebuilds the grid from the
 * manager's searchResults and shows a no-results marker when the array is empty. The cancel button
 * clears the input, the marker and the grid.
 */
using System.Linq;

using online.common.services;

using UnityEngine;

using TalviNia.Tags;

 public class BlackcombSearchPanel : MonoBehaviour
{
    [ RagTag( "NoResults" ) ]    
    GameObject noResult;
    
    [ RagTag( "Close_Btn" ) ]    
    GameObject closeBtn;
    
    [ RagTag( "SearchInput" ) ]    
    UIInput searchInput;
    
    [ RagTag( "Grid" ) ]    
    UIGrid grid;
    public GameObject socialListItem;
    
    string searchString;
    const int MAX_SEARCH_RESULTS = 20;

    void  Start ()
    {
        // Checks first so the submit handler is not added a second time.
        if(!searchInput.onSubmit.Contains( new EventDelegate(this.OnSubmit)))
        {
            searchInput.onSubmit.Add( new EventDelegate(this.OnSubmit));
        }
        noResult.SetActive(false);
    }

    void OnSubmit()
    {
        searchString = searchInput.value;
        Singleton<BlackcombSocialFriendsManager>.Instance.SearchFriendByText(searchString);
    }

    public void  SetTileStates ()
    {
        BlackcombFriendsListScreen.SetPanelState(4);
        BlackcombSocialListItem[] socialListItems = GetComponentsInChildren<BlackcombSocialListItem> ();
        foreach (BlackcombSocialListItem socialListItem in socialListItems)     
        {
            socialListItem.SetTileState();
        }
    }
    
    /// <summary>
    /// Reads the results from the manager rather than taking them as a parameter.
    /// </summary>
    public void  OnSearchComplete ()
    {
        ClearGrid();

        Populate(Singleton<BlackcombSocialFriendsManager>.Instance.searchResults);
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
    
    void  Populate ( UserInfo[] searchResults  )
    {
        // An empty result shows the marker and leaves the grid that OnSearchComplete cleared.
        if(searchResults.Length == 0)
        {
            noResult.SetActive(true);
            return;
        }
        noResult.SetActive(false);
        BlackcombFriendsListScreen.SetPanelState(4);
        
        // Example: 35 results create 20 tiles; 7 results create 7.
        for(int i = 0; i < Mathf.Min(MAX_SEARCH_RESULTS, searchResults.Length); i++)
        {
            UserInfo result = searchResults[i];
            var item = NGUITools.AddChild(grid.gameObject, socialListItem);
            item.name = result.username;
            
            var socialItem = item.GetComponent<BlackcombSocialListItem>();
            socialItem.Setup(result);
        }
        grid.repositionNow = true;
    }

    [ RagTagButton( "Close_Btn" ) ]    
    public void  OnSearchCancelClick ()
    {
        noResult.SetActive(false);
        searchInput.value = string.Empty;
        ClearGrid();
    }
}
