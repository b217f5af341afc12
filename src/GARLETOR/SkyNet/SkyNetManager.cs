/*
 * Sits between the Photon transport and the game. SkyNetPhoton calls the internal OnTransport
 * methods, which update the peer list and raise the public events, while outgoing calls go
 * straight to the transport. Init must run first: it stores the transport, registers this manager
 * with it and creates the local Peer that later calls read. Incoming messages with a SkyNet code
 * (tick, ready, start, name, desync, command) are consumed here, and any other code goes to
 * OnDataReceived and then to the current MessageHandler. During a round each local tick sends its
 * hash, and each peer tick stores that peer's hash by peer id and tick, so GetNetFrameSync can
 * return any peer's hash for a tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace GARLETOR.SkyNet
{
    /// <summary>
    /// The real-time session: connects through its transport (SkyNetPhoton), hosts or joins a room, keeps the room's
    /// peers, passes messages to the current message handler and runs the round's synchronisation (SynchroBase):
    /// ticks, peers' frame hashes and commands.
    /// </summary>
    public class SkyNetManager : MonoBehaviour
    {
        /// <summary>
        /// Keys of the content dictionaries sent with SkyNet messages; the receiving side reads the
        /// same strings, so both ends must agree on them.
        /// </summary>
        const string k_ContentTick = "t";
        const string k_ContentHash = "h";
        const string k_ContentName = "n";
        const string k_ContentData = "d";

        /// <summary>
        /// Cached instance: Awake sets it to the first manager that awakens, and Instance falls
        /// back to a scene search while it is null.
        /// </summary>
        static SkyNetManager s_Instance;

        SkyNetPhoton photon;
        SynchroBase synchro;
        MessageHandler defaultHandler;
        MessageHandler handler;
        readonly PeerGroup peerGroup = new PeerGroup();
        /// <summary>
        /// Hashes received from other peers: the outer key is the peer's actor id and the inner key
        /// is the tick. Entries are added by OnPeerTick and removed by ClearFrame and when a peer
        /// leaves.
        /// </summary>
        readonly Dictionary<int, Dictionary<int, FrameSync>> netFrames = new Dictionary<int, Dictionary<int, FrameSync>>();
        /// <summary>
        /// Local hashes by tick, filled by SetLocalFrameSync and pruned by ClearLocalFrame; both
        /// tables are emptied when a round begins.
        /// </summary>
        readonly Dictionary<int, FrameSync> localFrames = new Dictionary<int, FrameSync>();
        /// <summary>
        /// Times the gap between tick messages from any peer; each arrival records the elapsed
        /// milliseconds and restarts the timer.
        /// </summary>
        readonly Stopwatch netTickTimer = new Stopwatch();

        public event Action OnConnected;
        public event Action OnConnectedFailure;
        public event Action OnDisconnected;
        public event Action OnRoomCreated;
        public event Action OnRoomCreatedFailure;
        public event Action OnRoomJoined;
        public event Action OnRoomJoinedFailure;
        public event Action OnRoomLeft;
        public event Action<Peer> OnPlayerConnected;
        public event Action<Peer> OnPlayerDisconnected;
        public event Action<int> OnPeerGameReady;
        public event Action OnRoundStarted;
        public event Action<byte, object, int> OnDataReceived;
        public event Action OnTick;
        public event Action<Command> OnCommandReceived;

        public static SkyNetManager Instance
        {
            get
            {
                // Unity's null check also treats a destroyed manager as null, so a stale reference
                // triggers a fresh search.
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<SkyNetManager>();
                }
                return s_Instance;
            }
        }

        public static void ResetStaticVariables()
        {
            s_Instance = null;
        }

        public Peer Peer { get; private set; }

        public bool IsConnected
        {
            get { return photon != null && photon.IsConnected; }
        }

        public bool IsRoundRunning
        {
            get { return synchro != null && synchro.IsRoundRunning; }
        }

        void Awake()
        {
            // Only the first manager becomes the instance; one that awakens later leaves the
            // cached reference as it is.
            if (s_Instance == null)
            {
                s_Instance = this;
            }
        }

        void OnDestroy()
        {
            // Clears the cache only if it points at this object, so destroying a second manager
            // does not drop the live one.
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }

        public void Init(SkyNetPhoton photon)
        {
            this.photon = photon;
            // Registers this manager with the transport, which wires Photon's callbacks to the
            // OnTransport methods.
            photon.SetManager(this);

            defaultHandler = new MessageHandler(this);
            // The default handler is kept apart so that SetMessageHandler(null) and
            // SetDefaultMessageHandler can restore it.
            handler = defaultHandler;
            // The local peer starts with id 0; the real actor id is set in OnTransportConnected
            // and again when a room is joined.
            Peer = new Peer(0, photon.PeerName);
        }

        public void SetSynchro(SynchroBase synchro)
        {
            this.synchro = synchro;
            // The synchro gets the same PeerGroup this manager edits, so peers arriving and
            // leaving are visible to it without further calls.
            synchro.SetPeerGroup(peerGroup);
            synchro.OnTick = OnSynchroTick;
            synchro.OnNetTick = OnSynchroNetTick;
        }

        public void SetMessageHandler(MessageHandler messageHandler)
        {
            // A null handler falls back to the default, so after Init there is always a handler
            // for unknown messages.
            handler = messageHandler ?? defaultHandler;
        }

        public void SetDefaultMessageHandler()
        {
            handler = defaultHandler;
        }

        public void SetPeerName(string peerName)
        {
            Peer.Name = peerName;
            photon.PeerName = peerName;
            // The new name is broadcast only while in a room; outside one, the transport's nick
            // name carries it into the next room.
            if (photon.GetRoom() != null)
            {
                Dictionary<object, object> content = new Dictionary<object, object>();
                content[k_ContentName] = peerName;
                SendData((byte)MessageCode.PeerName, content, null, true);
            }
        }

        public void Connect()
        {
            photon.Connect();
        }

        public void Disconnect()
        {
            // Stops a running round before the transport disconnects, so the synchro does not keep
            // ticking without a room.
            StopRound();
            photon.Disconnect();
        }

        public void Host(string roomName, HostOptions options)
        {
            photon.CreateRoom(roomName, options);
        }

        public void Join(string roomName)
        {
            // A null or empty name joins any open room; otherwise the named room is joined.
            if (string.IsNullOrEmpty(roomName))
            {
                photon.JoinRandomRoom();
            }
            else
            {
                photon.JoinRoom(roomName);
            }
        }

        public void LeaveRoom()
        {
            StopRound();
            photon.LeaveRoom();
        }

        public SkyNetRoom[] GetRooms()
        {
            return photon.GetRooms();
        }

        public SkyNetRoom GetRoom()
        {
            return photon.GetRoom();
        }

        public List<Peer> GetPeerList()
        {
            // Returns the live list, not a copy: callers that change it change the room's peers
            // here too.
            return peerGroup.Peers;
        }

        /// <summary>
        /// Sends a message to the other peers of the room (or to the given peers). Rooms of the transport deliver
        /// every message, so 'reliable' changes nothing.
        /// </summary>
        public void SendData(byte code, Dictionary<object, object> content, int[] targetPeerIds, bool reliable)
        {
            photon.Send(code, content, targetPeerIds);
        }

        public void SendGameReady()
        {
            // The message goes only to the other peers, so the local ready flag is set directly.
            Peer.IsGameReady = true;
            SendData((byte)MessageCode.GameReady, null, null, true);
        }

        /// <summary>
        /// The host starts the round for every peer.
        /// </summary>
        public void StartRound()
        {
            // Other peers start the round when this message reaches their OnTransportData; the
            // host calls BeginRound itself right after, so every peer resets the same way.
            SendData((byte)MessageCode.StartRound, null, null, true);
            BeginRound();
        }

        void BeginRound()
        {
            // Clears both hash tables and every peer's tick count, so hashes from an earlier round
            // cannot be taken for ticks of the new one.
            localFrames.Clear();
            netFrames.Clear();
            foreach (Peer peer in peerGroup.Peers)
            {
                peer.TickCount = 0;
            }
            // Restarting the timer makes the first interval count from the round's start.
            netTickTimer.Reset();
            netTickTimer.Start();

            if (synchro != null)
            {
                // Reset before Start so the synchro begins clean; without a synchro the round
                // still begins and OnRoundStarted fires.
                synchro.Reset();
                synchro.Start(this);
            }
            if (OnRoundStarted != null)
            {
                OnRoundStarted();
            }
        }

        void StopRound()
        {
            // Stops only a running round, so Disconnect and LeaveRoom can call this at any time.
            if (synchro != null && synchro.IsRoundRunning)
            {
                synchro.Stop();
            }
        }

        public void ForceSynchroTickLocal()
        {
            if (synchro != null)
            {
                // Does nothing before SetSynchro.
                synchro.TickLocal();
            }
        }

        /// <summary>
        /// Keeps the hash (and the state, for a desync report) of the local simulation at a tick; the hash goes to the
        /// other peers with the next tick message.
        /// </summary>
        public void SetLocalFrameSync(int tick, ulong hash, string state)
        {
            localFrames[tick] = new FrameSync(hash, state);
        }

        public FrameSync GetLocalFrameSync(int tick)
        {
            FrameSync frame;
            // A tick with no stored hash, or one already removed by ClearLocalFrame, yields
            // FrameSync.Empty.
            return localFrames.TryGetValue(tick, out frame) ? frame : FrameSync.Empty;
        }

        public FrameSync GetNetFrameSync(int peerId, int tick)
        {
            // The local peer's own hashes live in localFrames, not netFrames, so its id is
            // redirected there.
            if (peerId == Peer.Id)
            {
                return GetLocalFrameSync(tick);
            }

            Dictionary<int, FrameSync> frames;
            FrameSync frame;
            if (netFrames.TryGetValue(peerId, out frames) && frames.TryGetValue(tick, out frame))
            {
                return frame;
            }
            return FrameSync.Empty;
        }

        public void ClearFrame(int peerId, int tick)
        {
            Dictionary<int, FrameSync> frames;
            if (netFrames.TryGetValue(peerId, out frames))
            {
                // Drops the hash of the tick before the one given: ClearFrame(3, 10) removes peer
                // 3's tick 9 and keeps tick 10. A peer with no table is ignored.
                frames.Remove(tick - 1);
            }
        }

        public void ClearLocalFrame(int tick)
        {
            // Keeps two ticks back: ClearLocalFrame(10) removes tick 8, leaving ticks 9 and 10
            // readable through GetLocalFrameSync.
            localFrames.Remove(tick - 2);
        }

        /// <summary>
        /// Sends a command of the local player to the other peers, for the current tick.
        /// </summary>
        public void SendCommand(byte[] data)
        {
            Dictionary<object, object> content = new Dictionary<object, object>();
            // Stamps the synchro's input tick, or 0 without a synchro; receivers unbox it as an
            // int in OnTransportData.
            content[k_ContentTick] = synchro == null ? 0 : synchro.TickCountInputLocal;
            content[k_ContentData] = data;
            SendData((byte)MessageCode.Command, content, null, true);
        }

        void OnSynchroTick(int tick)
        {
            // The count is one past the finished tick, as OnPeerTick records for other peers:
            // after tick 4, TickCount is 5.
            Peer.TickCount = tick + 1;

            Dictionary<object, object> content = new Dictionary<object, object>();
            content[k_ContentTick] = tick;
            // Sends the hash stored for this tick, or the hash of FrameSync.Empty if
            // SetLocalFrameSync had not stored one yet.
            content[k_ContentHash] = GetLocalFrameSync(tick).hash;
            SendData((byte)MessageCode.Tick, content, null, false);

            if (OnTick != null)
            {
                OnTick();
            }
        }

        // A peer's tick steps this simulation too (the turn-based synchro counts it as a local tick), with the commands that came before it.
        void OnSynchroNetTick(int tick)
        {
            // Unlike OnSynchroTick, nothing is sent and the local peer's TickCount is left
            // unchanged.
            if (OnTick != null)
            {
                OnTick();
            }
        }

        internal void OnTransportConnected(int actorId)
        {
            // Photon's actor id becomes the local peer's id; Photon numbers actors per room, so it
            // is set again on joining.
            Peer.Id = actorId;
            if (OnConnected != null)
            {
                OnConnected();
            }
        }

        internal void OnTransportDisconnected()
        {
            // The peer list is emptied before listeners run.
            peerGroup.Peers.Clear();
            if (OnDisconnected != null)
            {
                OnDisconnected();
            }
        }

        internal void OnTransportRoomCreated()
        {
            if (OnRoomCreated != null)
            {
                OnRoomCreated();
            }
        }

        internal void OnTransportRoomCreateFailed()
        {
            if (OnRoomCreatedFailure != null)
            {
                OnRoomCreatedFailure();
            }
        }

        internal void OnTransportJoinFailed()
        {
            if (OnRoomJoinedFailure != null)
            {
                OnRoomJoinedFailure();
            }
        }

        internal void OnTransportRoomJoined(List<Peer> peers)
        {
            peerGroup.Peers.Clear();
            foreach (Peer peer in peers)
            {
                // Keeps the local Peer object for the entry with the local id, so its name, ready
                // flag and tick count stay the same object as Peer.
                peerGroup.Peers.Add(peer.Id == Peer.Id ? Peer : peer);
            }
            if (OnRoomJoined != null)
            {
                OnRoomJoined();
            }
        }

        internal void OnTransportRoomLeft()
        {
            peerGroup.Peers.Clear();
            if (OnRoomLeft != null)
            {
                OnRoomLeft();
            }
        }

        internal void OnTransportPeerEntered(int actorId, string peerName)
        {
            // A peer already listed is not added twice, but OnPlayerConnected still fires for it.
            Peer peer = peerGroup.Find(actorId);
            if (peer == null)
            {
                peer = new Peer(actorId, peerName);
                peerGroup.Peers.Add(peer);
            }
            if (OnPlayerConnected != null)
            {
                OnPlayerConnected(peer);
            }
        }

        internal void OnTransportPeerLeft(int actorId)
        {
            Peer peer = peerGroup.Find(actorId);
            // Unknown ids are ignored without raising OnPlayerDisconnected.
            if (peer == null)
            {
                return;
            }
            peerGroup.Peers.Remove(peer);
            // Also drops the hashes received from that peer.
            netFrames.Remove(actorId);
            if (OnPlayerDisconnected != null)
            {
                OnPlayerDisconnected(peer);
            }
        }

        internal void OnTransportData(byte code, Dictionary<object, object> content, int senderId)
        {
            // Null for an id not in the peer list; the cases that need the peer check for this
            // themselves.
            Peer sender = peerGroup.Find(senderId);

            switch (code)
            {
                case (byte)MessageCode.Tick:
                    OnPeerTick(sender, content);
                    return;

                case (byte)MessageCode.GameReady:
                    if (sender != null)
                    {
                        sender.IsGameReady = true;
                    }
                    if (OnPeerGameReady != null)
                    {
                        OnPeerGameReady(senderId);
                    }
                    return;

                case (byte)MessageCode.StartRound:
                    // A StartRound from any peer starts the round here, whoever sent it.
                    BeginRound();
                    return;

                case (byte)MessageCode.PeerName:
                    if (sender != null && content != null)
                    {
                        sender.Name = content[k_ContentName] as string;
                    }
                    return;

                case (byte)MessageCode.Desync:
                    GARLETORDebug.LogError("SkyNet: peer " + senderId + " reports a desync");
                    return;

                case (byte)MessageCode.Command:
                    if (OnCommandReceived != null && content != null)
                    {
                        // The tick is unboxed as an int and the data cast to byte[], which is null
                        // if it has another type.
                        OnCommandReceived(new Command(senderId, (int)content[k_ContentTick], content[k_ContentData] as byte[]));
                    }
                    return;
            }

            // Only codes not matched above reach this point: the raw event goes out first, then
            // the handler runs, and a false result is logged.
            if (OnDataReceived != null)
            {
                OnDataReceived(code, content, senderId);
            }
            if (handler != null && !handler.HandleMessage(code, content, senderId))
            {
                UnityEngine.Debug.Log("SkyNet: message " + code + " from peer " + senderId + " not handled");
            }
        }

        void OnPeerTick(Peer sender, Dictionary<object, object> content)
        {
            // Ticks from unknown peers or without content are dropped.
            if (sender == null || content == null)
            {
                return;
            }

            int tick = (int)content[k_ContentTick];
            Dictionary<int, FrameSync> frames;
            if (!netFrames.TryGetValue(sender.Id, out frames))
            {
                frames = new Dictionary<int, FrameSync>();
                netFrames[sender.Id] = frames;
            }
            // A later message for the same tick overwrites the stored hash; the state is null
            // because only the hash travels.
            frames[tick] = new FrameSync((ulong)content[k_ContentHash], null);
            // For example, tick 7 from a peer sets its TickCount to 8.
            sender.TickCount = tick + 1;

            // Ticks from all peers share one timer, so with two remote peers the recorded
            // intervals mix their arrivals.
            NetStatistics.GetInstance().NetTickStatistics.Add((int)netTickTimer.ElapsedMilliseconds);
            netTickTimer.Reset();
            netTickTimer.Start();

            if (synchro != null && synchro.IsRoundRunning)
            {
                // Outside a round the hash is still stored, but the synchro is not told.
                synchro.NetPeerTick(sender.Id);
            }
        }
    }
}
