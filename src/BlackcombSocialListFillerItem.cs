/*
 * A tile in the friends grid that, when its background or add button is clicked, asks the friends
 * list screen fetched once in Awake to open its default find-trooper view; Setup only resizes the
 * tile to its grid cell.
 */
using UnityEngine;
using System.Timers;

using TalviNia;
using TalviNia.Tags;

using online.common.services;
using online.common.services.accounts;

using Lornetro;



using blackcomb.common;

using RemoteCharacter = online.common.services.photon.AuthenticatePhotonClientResponse;

public class BlackcombSocialListFillerItem : MonoBehaviour
{
    private const string FRIENDS_LIST_SCREEN = "BlackcombFriendsListScreen_LS";
    private WidgetResizer resizer;
    private BlackcombFriendsListScreen friendsListScreen;

    private void Awake()
    {
        this.resizer = this.GetComponent<WidgetResizer>();
        this.friendsListScreen = ScreenManager.Instance.GetScreenInstance<BlackcombFriendsListScreen>();
    }

    public void Setup()
    {
        // resize item to match UIGrid cell width/height
        if (resizer != null)
        {
            resizer.Resize();
        }
    }

	[RagTagButton("TileBackground")]
	public void OnTileClick()
    {
		// Clicking anywhere on the tile behaves the same as pressing the add button.
		OnAddTrooperClick();
	}

    // Invite button
    [RagTagButton("Add_Btn")]
    public void OnAddTrooperClick()
    {
        if (friendsListScreen != null)
        {
            friendsListScreen.OpenDefaultFindTrooper();
        }
    }
    
}
