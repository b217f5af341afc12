using System;
using System.Collections.Generic;
using UnityEngine;

namespace GARLETOR.SkyNet
{
    /// <summary>
    /// SkyNet's transport, in the manner of Photon's rooms: connect, list, create, join and leave rooms, and raise
    /// events to the other players of the room. There is no Photon server to reach: the rooms live in this process,
    /// so its clients meet each other, and every callback reaches the manager from Update as Photon's service does.
    /// </summary>
    public class SkyNetPhoton : MonoBehaviour
    {
        class Room
        {
            public string Name;
            public bool IsPublic;
            public int MaxPlayers;
            public readonly List<SkyNetPhoton> Members = new List<SkyNetPhoton>();
        }

        static readonly Dictionary<string, Room> s_Rooms = new Dictionary<string, Room>();
        static int s_NextActorId = 1;
        static int s_NextRoomNumber = 1;

        readonly Queue<Action> _pending = new Queue<Action>();
        SkyNetManager _manager;
        Room _room;

        public bool IsConnected { get; private set; }
        public int ActorId { get; private set; }
        public string PeerName { get; set; }

        public static void ResetStaticVariables()
        {
            s_Rooms.Clear();
            s_NextActorId = 1;
            s_NextRoomNumber = 1;
        }

        internal void SetManager(SkyNetManager manager)
        {
            _manager = manager;
        }

        void Post(Action action)
        {
            _pending.Enqueue(action);
        }

        void Update()
        {
            while (_pending.Count > 0)
            {
                _pending.Dequeue()();
            }
        }

        void OnDestroy()
        {
            LeaveRoomNow();
        }

        public void Connect()
        {
            if (IsConnected)
            {
                return;
            }
            IsConnected = true;
            ActorId = s_NextActorId++;
            Post(() => _manager.OnTransportConnected(ActorId));
        }

        public void Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }
            LeaveRoomNow();
            IsConnected = false;
            Post(() => _manager.OnTransportDisconnected());
        }

        public SkyNetRoom[] GetRooms()
        {
            List<SkyNetRoom> rooms = new List<SkyNetRoom>();
            foreach (Room room in s_Rooms.Values)
            {
                if (room.IsPublic)
                {
                    rooms.Add(Describe(room));
                }
            }
            return rooms.ToArray();
        }

        public SkyNetRoom GetRoom()
        {
            return _room == null ? null : Describe(_room);
        }

        static SkyNetRoom Describe(Room room)
        {
            SkyNetRoom description = new SkyNetRoom();
            description.Id = room.Name;
            description.PlayerCount = room.Members.Count;
            description.MaxPlayers = room.MaxPlayers;
            description.IsPublic = room.IsPublic;
            return description;
        }

        public void CreateRoom(string roomName, HostOptions options)
        {
            if (!IsConnected || _room != null)
            {
                Post(() => _manager.OnTransportRoomCreateFailed());
                return;
            }

            if (string.IsNullOrEmpty(roomName))
            {
                roomName = "Room" + s_NextRoomNumber++;
            }
            if (s_Rooms.ContainsKey(roomName))
            {
                Post(() => _manager.OnTransportRoomCreateFailed());
                return;
            }

            Room room = new Room();
            room.Name = roomName;
            room.IsPublic = options == null || options.isPublic;
            room.MaxPlayers = options == null ? 0 : options.maxPlayers;
            s_Rooms[roomName] = room;

            Post(() => _manager.OnTransportRoomCreated());
            Enter(room);
        }

        public void JoinRoom(string roomName)
        {
            Room room;
            if (!IsConnected || _room != null || string.IsNullOrEmpty(roomName) || !s_Rooms.TryGetValue(roomName, out room) || IsFull(room))
            {
                Post(() => _manager.OnTransportJoinFailed());
                return;
            }
            Enter(room);
        }

        public void JoinRandomRoom()
        {
            if (IsConnected && _room == null)
            {
                foreach (Room room in s_Rooms.Values)
                {
                    if (room.IsPublic && !IsFull(room))
                    {
                        Enter(room);
                        return;
                    }
                }
            }
            Post(() => _manager.OnTransportJoinFailed());
        }

        static bool IsFull(Room room)
        {
            return room.MaxPlayers > 0 && room.Members.Count >= room.MaxPlayers;
        }

        void Enter(Room room)
        {
            _room = room;
            room.Members.Add(this);

            List<Peer> peers = new List<Peer>();
            foreach (SkyNetPhoton member in room.Members)
            {
                peers.Add(new Peer(member.ActorId, member.PeerName));
            }
            Post(() => _manager.OnTransportRoomJoined(peers));

            int actorId = ActorId;
            string peerName = PeerName;
            foreach (SkyNetPhoton member in room.Members)
            {
                if (member != this)
                {
                    SkyNetPhoton other = member;
                    other.Post(() => other._manager.OnTransportPeerEntered(actorId, peerName));
                }
            }
        }

        public void LeaveRoom()
        {
            if (_room == null)
            {
                return;
            }
            LeaveRoomNow();
            Post(() => _manager.OnTransportRoomLeft());
        }

        void LeaveRoomNow()
        {
            Room room = _room;
            if (room == null)
            {
                return;
            }
            _room = null;
            room.Members.Remove(this);
            if (room.Members.Count == 0)
            {
                s_Rooms.Remove(room.Name);
            }

            int actorId = ActorId;
            foreach (SkyNetPhoton member in room.Members)
            {
                SkyNetPhoton other = member;
                other.Post(() => other._manager.OnTransportPeerLeft(actorId));
            }
        }

        /// <summary>
        /// Raises an event to the other players of the room (or to the given actors).
        /// </summary>
        public void Send(byte code, Dictionary<object, object> content, int[] targetActorIds)
        {
            if (_room == null)
            {
                return;
            }

            int sender = ActorId;
            foreach (SkyNetPhoton member in _room.Members)
            {
                if (member == this || (targetActorIds != null && Array.IndexOf(targetActorIds, member.ActorId) < 0))
                {
                    continue;
                }
                SkyNetPhoton other = member;
                Dictionary<object, object> copy = content == null ? null : new Dictionary<object, object>(content);
                other.Post(() => other._manager.OnTransportData(code, copy, sender));
            }
        }
    }
}
