/*
 * A lobby screen for finding, creating and joining SkyNetManager rooms. On push it connects
 * BlackMultiplayer if it is offline, subscribes to connection and room events and fills the room
 * list; on pop it unsubscribes, and returning from a child screen only refreshes the list. The
 * roomName field links the buttons: clicking a list item or pressing create sets it, and join uses
 * whatever it holds. A successful join pushes MultiplayerRoomScreen and leaves this screen's
 * listeners registered underneath it.
 */
using UnityEngine;
using LornetroServiceLocator = BlackcombServiceLocator;

using TalviNia.Tags;
using GARLETOR.SkyNet;

using online.common.services.photon;

public class MultiplayerScreen : UIScreen
{
    [RagTag("Room_List_Grid")]
    UIGrid roomListGrid;

    [RagTag("Room_Name_Input")]
    private UILabel roomNameLabel;

    [RagTag("Player_Name_Input")]
    private UILabel playerNameLabel;

    private SkyNetManager skyNetManager;
    private BlackMultiplayer multiplayer;
    private MatchmakeMultiplayer matchmakeMp;

    private string roomName;
    private Color defaultRoomButtonColor;
    private UIButton lastSelectedRoom;

    public override void Initialize()
    {
        base.Initialize();

        skyNetManager = LornetroServiceLocator.Get<SkyNetManager>();
        multiplayer = LornetroServiceLocator.Get<BlackMultiplayer>();
        matchmakeMp = multiplayer.GetComponent<MatchmakeMultiplayer>();

        roomNameLabel.text = AuthenticatePhotonClientResponse.StopAllConnections("", 5928);
        playerNameLabel.text = AuthenticatePhotonClientResponse.StopAllConnections("", 5599);

        // The grid must already hold a template child at index 0. Its colour is saved so that
        // refreshed rows lose the highlight set by OnRoomClick.
        Transform listRoom = roomListGrid.transform.GetChild(0);
        defaultRoomButtonColor = listRoom.GetComponent<UIButton>().defaultColor;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }


    private void AddListeners()
    {
        skyNetManager.OnConnected += OnConnectedHandler;
        skyNetManager.OnRoomJoined += OnRoomJoinedHandler;
        skyNetManager.OnRoomJoinedFailure += OnRoomJoinedFailureHandler;
        skyNetManager.OnRoomCreated += OnRoomCreatedHandler;
        skyNetManager.OnRoomCreatedFailure += OnRoomCreatedFailureHandler;
    }

    private void RemoveListeners()
    {
        skyNetManager.OnConnected -= OnConnectedHandler;
        skyNetManager.OnRoomJoined -= OnRoomJoinedHandler;
        skyNetManager.OnRoomJoinedFailure -= OnRoomJoinedFailureHandler;
        skyNetManager.OnRoomCreated -= OnRoomCreatedHandler;
        skyNetManager.OnRoomCreatedFailure -= OnRoomCreatedFailureHandler;
    }


    public override void OnPop()
    {
        base.OnPop();
        RemoveListeners();
    }

    public override void OnPush()
    {
        base.OnPush();

        // Connect runs before AddListeners, so an OnConnected raised synchronously inside Connect
        // would not reach this screen.
        if (!multiplayer.isOnline)
        {
            multiplayer.Connect();
        }

        AddListeners();

        RefreshRoomList();
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
        RefreshRoomList();
    }

    public void RefreshRoomList()
    {
        int count = roomListGrid.transform.childCount;

        // This is the same rebuild as the room member list: rows at indices count-1 down to 1 are
        // destroyed at once, and the template at index 0 is kept, hidden and reset to the saved
        // colour.
        while ((--count) > 0)
        {
            GameObject.DestroyImmediate(roomListGrid.transform.GetChild(count).gameObject);
        }

        GameObject item = null;

        foreach (Transform itemObj in roomListGrid.transform)
        {
            item = itemObj.gameObject;
            item.name = AuthenticatePhotonClientResponse.StopAllConnections("", 8105);
            item.SetActive(false);
            item.GetComponent<UIButton>().defaultColor = defaultRoomButtonColor;
        }

        // When not connected, the list holds only the hidden template.
        if (skyNetManager.IsConnected)
        {
            SkyNetRoom[] rooms = skyNetManager.GetRooms();

            for (int i = 0; i < rooms.Length; i++)
            {
                GameObject newListItem = GameObject.Instantiate(item);
                MultiplayerRoomItem itemItem = newListItem.GetComponent<MultiplayerRoomItem>();
                SkyNetRoom room = rooms[i];
                itemItem.RoomId = room.Id;
                itemItem.SetLabel(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("", 7956), room.Id, room.PlayerCount));
                newListItem.SetActive(true);
                roomListGrid.AddChild(newListItem.transform);
                newListItem.transform.localScale = Vector3.one;
                newListItem.transform.localPosition = Vector3.down * i;
                newListItem.GetComponent<UIButton>().defaultColor = defaultRoomButtonColor;
            }
        }

        roomListGrid.repositionNow = true;
    }

    private void SetPlayerName()
    {
        string playerName = playerNameLabel.text;

        if (string.IsNullOrEmpty(playerName))
        {
            playerName = AuthenticatePhotonClientResponse.StopAllConnections("", 9707);
        }

        skyNetManager.SetPeerName(playerName);
    }

    [RagTagButton("Back_btn")]
    public void OnBackClick()
    {
        multiplayer.Disconnect();
        PopMe();
    }

    [RagTagButton("Create_Room_Btn")]
    public void OnCreateRoomClick()
    {
        if (!skyNetManager.IsConnected) return;

        // roomName is overwritten before the empty check, so an empty name field also clears a
        // room picked from the list, and Join then does nothing until another room is clicked.
        roomName = roomNameLabel.text;

        if (string.IsNullOrEmpty(roomName)) return;

        // The peer name is set before Host or Join so that it is in place when the room is
        // entered.
        SetPlayerName();

        matchmakeMp.Host(roomName);
    }

    [RagTagButton("Join_Room_Btn")]
    public void OnJoinRoomClick()
    {
        // Join needs a room chosen by OnRoomClick or a name stored by a create attempt.
        if (!skyNetManager.IsConnected || string.IsNullOrEmpty(roomName)) return;

        SetPlayerName();

        skyNetManager.Join(roomName);
    }

    [RagTagButton("Refresh_Btn")]
    public void OnRefreshClick()
    {
        RefreshRoomList();
    }

    [RagTagButton("Room_Item")]
    public void OnRoomClick()
    {
        MultiplayerRoomItem item = UIButton.current.gameObject.GetComponent<MultiplayerRoomItem>();
        roomName = item.RoomId;

        // The picked row is tinted light cyan (0.7, 1, 1, 1). Other rows keep their colour until
        // the next RefreshRoomList resets them.
        item.GetComponent<UIButton>().defaultColor = new Color(0.7f, 1.0f, 1.0f, 1.0f);
    }

    private void OnConnectedHandler()
    {
        // MonoBehaviour.Invoke calls a method of this screen by name after 0.5 seconds.
        Invoke(AuthenticatePhotonClientResponse.StopAllConnections("", 6240), 0.5f);
    }
    private void OnRoomJoinedHandler()
    {

        // This screen stays on the stack, so OnReturn refreshes the room list when the room screen
        // pops.
        ScreenManager.Instance.PushScreen<MultiplayerRoomScreen>(null);
    }

    private void OnRoomCreatedHandler()
    {

    }

    private void OnRoomCreatedFailureHandler()
    {

    }

    private void OnRoomJoinedFailureHandler()
    {

    }
}
