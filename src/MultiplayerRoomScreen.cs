/*
 * Shows the members of the current SkyNetManager room and keeps that list current. Initialize
 * subscribes to the manager's events and shows the room Id once, and OnDestroy removes the same
 * handlers, so they stay registered for the life of the screen object and not only while it is on
 * top. The member list is rebuilt on push, on return, on refresh and whenever a peer joins or
 * leaves. A round start pops every screen, and the back button leaves the room and pops this one.
 */
using System.Collections.Generic;

using TalviNia.Tags;

using online.common.services.photon;
using GARLETOR.SkyNet;
using UnityEngine;

public class MultiplayerRoomScreen : UIScreen
{
    [RagTag("Player_List_Grid")]
    private UIGrid playerListGrid;

    [RagTag("Room_Name_Label")]
    private UILabel roomNameLabel;

    private SkyNetManager skyNetManager;
    private string roomName;

    public override void Initialize()
    {
        base.Initialize();

        skyNetManager = SkyNetManager.Instance;
        skyNetManager.OnDataReceived += OnDataReceivedHandler;
        skyNetManager.OnPlayerConnected += OnPlayerConnectedHandler;
        skyNetManager.OnPlayerDisconnected += OnPlayerDisconnectedHandler;
        skyNetManager.OnRoundStarted += OnRoundStartetHandler;

        roomNameLabel.text = skyNetManager.GetRoom().Id;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        skyNetManager.OnDataReceived -= OnDataReceivedHandler;
        skyNetManager.OnPlayerConnected -= OnPlayerConnectedHandler;
        skyNetManager.OnPlayerDisconnected -= OnPlayerDisconnectedHandler;
        skyNetManager.OnRoundStarted -= OnRoundStartetHandler;
    }

    public override void OnPop()
    {
        base.OnPop();
    }

    public override void OnPush()
    {
        base.OnPush();
        RefreshPlayerList();
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
        RefreshPlayerList();
    }

    public void RefreshPlayerList()
    {
        // The grid's first child is a template row, and every other child is a row from an earlier
        // rebuild. With four children, --count visits 3, 2 and 1 and destroys those rows, leaving
        // index 0.
        int count = playerListGrid.transform.childCount;

        while ((--count) > 0)
        {
            // DestroyImmediate removes the row at once, so the foreach below sees only the
            // template; Destroy would wait until the end of the frame.
            GameObject.DestroyImmediate(playerListGrid.transform.GetChild(count).gameObject);
        }

        GameObject item = null;

        // The template is renamed and hidden, so it stays in the grid as the source for clones
        // without showing as a player.
        foreach (Transform itemObj in playerListGrid.transform)
        {
            item = itemObj.gameObject;
            item.name = AuthenticatePhotonClientResponse.StopAllConnections("", 5303);
            item.SetActive(false);
        }

        List<Peer> peers = skyNetManager.GetPeerList();

        for (int i = 0; i < peers.Count; i++)
        {
            GameObject newListItem = GameObject.Instantiate(item);
            RoomPlayerItem itemItem = newListItem.GetComponent<RoomPlayerItem>();
            Peer peer = peers[i];
            itemItem.PlayerId = peer.Id;
            itemItem.SetLabel(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("", 7423), peer.Name, peer.Id));
            newListItem.SetActive(true);
            playerListGrid.AddChild(newListItem.transform);
            newListItem.transform.localScale = Vector3.one;
            // Row i starts i units down, so row 2 sits at (0,-2,0); the reposition request below
            // then sets the final layout.
            newListItem.transform.localPosition = Vector3.down * i;
        }

        playerListGrid.repositionNow = true;
    }

    [RagTagButton("Start_Game_Btn")]
    public void OnStartGameClick()
    {
    }

    [RagTagButton("Refresh_Btn")]
    public void OnRefreshClick()
    {
        RefreshPlayerList();
    }

    [RagTagButton("Back_Btn")]
    public void OnBackClick()
    {
        skyNetManager.LeaveRoom();
        PopMe();
    }

    private void OnRoundStartetHandler()
    {
        ScreenManager.Instance.PopAllScreens(false);
    }

    private void OnDataReceivedHandler(byte code, object content, int senderId)
    {
    }

    private void OnPlayerConnectedHandler(Peer peer)
    {
        RefreshPlayerList();
    }

    private void OnPlayerDisconnectedHandler(Peer peer)
    {
        RefreshPlayerList();
    }
}
