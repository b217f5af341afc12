/*
 * Drives a LoadBalancingClient that is serviced every frame: Update calls Service, and the three
 * callbacks that SetManager installs run inside that call. State changes report connecting and
 * disconnecting. Operation responses report room creation, failed joins and leaving. Events report
 * peers joining and leaving, or carry game data on to the manager. SetManager must run before any
 * operation, since every callback and every failure path calls the stored manager.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace GARLETOR.SkyNet
{
    /// <summary>
    /// SkyNet's transport over Photon's rooms (a LoadBalancingClient): connect, list, create, join and leave rooms, and
    /// raise events to the other players of the room. Photon's callbacks, serviced from Update, reach the manager.
    /// </summary>
    public class SkyNetPhoton : MonoBehaviour
    {
        /// <summary>
        /// The one client this component owns; OnDestroy disconnects it.
        /// </summary>
        readonly LoadBalancingClient client = new LoadBalancingClient();
        SkyNetManager _manager;
        /// <summary>
        /// Set on the first arrival in the lobby and cleared on disconnect, so returning to the
        /// lobby after leaving a room does not report a second connection.
        /// </summary>
        bool _connected;

        /// <summary>
        /// Connected once the client has reached Photon's lobby, where rooms are listed, made and joined.
        /// </summary>
        public bool IsConnected
        {
            get { return _connected; }
        }

        public string PeerName
        {
            get { return client.NickName; }
            set { client.NickName = value; }
        }

        /// <summary>
        /// Nothing of the transport is static: the rooms are Photon's.
        /// </summary>
        public static void ResetStaticVariables()
        {
        }

        internal void SetManager(SkyNetManager manager)
        {
            _manager = manager;
            // Installed here rather than in Awake, so no callback runs before a manager exists to
            // receive it.
            client.OnStateChangeAction = OnStateChange;
            client.OnOpResponseAction = OnOpResponse;
            client.OnEventAction = OnEvent;
        }

        void Update()
        {
            // Without this call no messages are sent or received and no callback fires.
            client.Service();
        }

        void OnDestroy()
        {
            client.Disconnect();
        }

        public void Connect()
        {
            client.Connect();
        }

        public void Disconnect()
        {
            // Cleared at once; the Disconnected state callback clears it again and notifies the
            // manager.
            _connected = false;
            client.Disconnect();
        }

        public SkyNetRoom[] GetRooms()
        {
            // Rooms that are not visible are left out of the list.
            return client.RoomInfoList.Values.Where(room => room.IsVisible).Select(Describe).ToArray();
        }

        public SkyNetRoom GetRoom()
        {
            return client.CurrentRoom == null ? null : Describe(client.CurrentRoom);
        }

        static SkyNetRoom Describe(RoomInfo room)
        {
            SkyNetRoom description = new SkyNetRoom();
            description.Id = room.Name;
            description.PlayerCount = room.PlayerCount;
            description.MaxPlayers = room.MaxPlayers;
            description.IsPublic = room.IsVisible;
            return description;
        }

        public void CreateRoom(string roomName, HostOptions options)
        {
            RoomOptions roomOptions = new RoomOptions();
            // Without options the room is public; with options, the host's flag decides.
            roomOptions.IsVisible = options == null || options.isPublic;
            // Without options MaxPlayers is 0; otherwise maxPlayers is cast to a byte, so 300
            // becomes 44.
            roomOptions.MaxPlayers = options == null ? (byte)0 : (byte)options.maxPlayers;
            // An empty name is passed as null so the server names the room. A false return means
            // the request was not sent and is reported as a failure at once; error responses
            // arrive later through OnOpResponse.
            if (!client.OpCreateRoom(string.IsNullOrEmpty(roomName) ? null : roomName, roomOptions))
            {
                _manager.OnTransportRoomCreateFailed();
            }
        }

        public void JoinRoom(string roomName)
        {
            // An empty name fails at once without contacting the server.
            if (string.IsNullOrEmpty(roomName) || !client.OpJoinRoom(roomName))
            {
                _manager.OnTransportJoinFailed();
            }
        }

        public void JoinRandomRoom()
        {
            if (!client.OpJoinRandomRoom())
            {
                _manager.OnTransportJoinFailed();
            }
        }

        public void LeaveRoom()
        {
            client.OpLeaveRoom();
        }

        /// <summary>
        /// Raises an event to the other players of the room (or to the given actors).
        /// </summary>
        public void Send(byte code, Dictionary<object, object> content, int[] targetActorIds)
        {
            RaiseEventOptions options = new RaiseEventOptions();
            options.TargetActors = targetActorIds;
            // Every event is sent reliably, whatever the caller asked of SendData.
            client.OpRaiseEvent(code, content, true, options);
        }

        void OnStateChange(ClientState state)
        {
            if (state == ClientState.JoinedLobby && !_connected)
            {
                _connected = true;
                _manager.OnTransportConnected(client.LocalPlayer.ID);
            }
            else if (state == ClientState.Disconnected)
            {
                _connected = false;
                _manager.OnTransportDisconnected();
            }
        }

        void OnOpResponse(OperationResponse response)
        {
            // Only room creation reports success here; a successful join is reported by the Join
            // event in OnEvent, which also carries the player list.
            bool ok = response.ReturnCode == ErrorCode.Ok;
            switch (response.OperationCode)
            {
                case OperationCode.CreateGame:
                    if (ok)
                    {
                        _manager.OnTransportRoomCreated();
                    }
                    else
                    {
                        _manager.OnTransportRoomCreateFailed();
                    }
                    break;

                case OperationCode.JoinGame:
                case OperationCode.JoinRandomGame:
                    if (!ok)
                    {
                        _manager.OnTransportJoinFailed();
                    }
                    break;

                case OperationCode.Leave:
                    // Leaving is reported whatever the return code.
                    _manager.OnTransportRoomLeft();
                    break;
            }
        }

        /// <summary>
        /// Photon numbers the actors of each room: the local peer takes its number when it joins.
        /// </summary>
        void OnEvent(EventData photonEvent)
        {
            // Read before the switch, so every event that reaches this method must carry an actor
            // number.
            int actorNr = (int)photonEvent[ParameterCode.ActorNr];
            switch (photonEvent.Code)
            {
                case EventCode.Join:
                    // A Join event for the local actor means this client has entered the room, and
                    // the whole player list, ordered by actor id, becomes the peer list.
                    if (actorNr == client.LocalPlayer.ID)
                    {
                        // Set first so that it matches the local entry in the list, and the
                        // manager keeps its own Peer object for that entry.
                        _manager.Peer.Id = actorNr;
                        _manager.OnTransportRoomJoined(client.CurrentRoom.Players.Values.OrderBy(player => player.ID)
                            .Select(player => new Peer(player.ID, player.NickName)).ToList());
                    }
                    else
                    {
                        // Another actor's Join adds just that peer, named from the room's player
                        // table.
                        _manager.OnTransportPeerEntered(actorNr, client.CurrentRoom.Players[actorNr].NickName);
                    }
                    return;

                case EventCode.Leave:
                    _manager.OnTransportPeerLeft(actorNr);
                    return;
            }
            // Any other code is game data; content that is not a Dictionary<object, object>
            // arrives as null.
            _manager.OnTransportData(photonEvent.Code, photonEvent[ParameterCode.Data] as Dictionary<object, object>, actorNr);
        }
    }
}
