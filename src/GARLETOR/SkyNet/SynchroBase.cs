/*
 * Abstract tick clock for keeping peers in step, with separate counters and stopwatches for local
 * input ticks and network ticks. Start, Pause, Resume, Stop and Reset drive the round state and
 * stopwatches. While the round runs and is not paused, two coroutines on a caller-supplied
 * MonoBehaviour call the abstract OnTickFixedUpdate and OnTickUpdate. Subclasses decide when ticks
 * advance and report them through the OnBeforeTick, OnTick and OnNetTick callbacks. They use
 * HasAllPeerTick to wait for every peer and VerifyHashes to compare per-peer frame hashes, raising
 * OnDesync on mismatch.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace GARLETOR.SkyNet
{
    public abstract class SynchroBase
    {
        protected Stopwatch stopwatchInputNet = new Stopwatch();
        protected Stopwatch stopwatchInputLocal = new Stopwatch();

        protected SkyNetManager skyNetManager;
        protected PeerGroup peerGroup;

        protected long lastTickTimeInputNet;
        protected long lastTickTimeInputLocal;

        private WaitForSeconds waitForBeat;

        private MonoBehaviour coroutineMono;

        public SynchroBase(SkyNetManager skyNetManager, int tickIntervalMilisec)
        {
            this.skyNetManager = skyNetManager;
            SetTickIntervat(tickIntervalMilisec);
        }

        public int TickIntervalInputNet { get; protected set; }
        public int TickIntervalInputLocal { get; protected set; }
        public int TickCountInputLocal { get; protected set; }
        public int TickCountInputNet { get; protected set; }
        public bool IsNetLag { get; protected set; }
        public bool IsLocalInputStopped { get; protected set; }
        public bool IsPaused { get; protected set; }
        public bool IsRoundRunning { get; protected set; }

        /// <summary>
        /// Milliseconds since the last local tick's scheduled time, so it grows past the interval
        /// when a tick is late or input is stopped.
        /// </summary>
        public long ElapsedTickTime
        {
            get { return (stopwatchInputLocal.ElapsedMilliseconds - lastTickTimeInputLocal); }
        }



        public Action<int> OnTick { get; set; }
        public Action<int> OnBeforeTick { get; set; }
        public Action<int> OnNetTick { get; set; }
        public Action OnDesync { get; set; }

        /// <summary>
        /// Sets both the local and network intervals to one value. The cached WaitForSeconds is
        /// only used between fixed-update ticks: 125 gives 0.125 s.
        /// </summary>
        public void SetTickIntervat(int beatIntervalMilisec)
        {
            TickIntervalInputNet = TickIntervalInputLocal = beatIntervalMilisec;
            waitForBeat = new WaitForSeconds(beatIntervalMilisec / 1000f);
        }

        public void SetPeerGroup(PeerGroup peerGroup)
        {
            this.peerGroup = peerGroup;
        }


        /// <summary>
        /// Both loops check the flags only between waits, so Stop or Pause ends them on their next
        /// pass; Resume starts new ones through StartTick.
        /// </summary>
        private IEnumerator TickFixedUpdate()
        {
            while (IsRoundRunning && !IsPaused)
            {
                OnTickFixedUpdate();
                yield return waitForBeat;
            }
        }

        private IEnumerator TickUpdate()
        {
            while (IsRoundRunning && !IsPaused)
            {
                OnTickUpdate();
                yield return null;
            }
        }

        private void StartTick()
        {
            coroutineMono.StartCoroutine(TickFixedUpdate());
            coroutineMono.StartCoroutine(TickUpdate());
        }

        /// <summary>
        /// Must be called before Resume, because StartTick uses the MonoBehaviour stored here.
        /// OnStart runs while IsRoundRunning is still false, and the coroutines start only after
        /// both flags allow the loops to run.
        /// </summary>
        public void Start(MonoBehaviour coroutineMono)
        {
            this.coroutineMono = coroutineMono;

            stopwatchInputNet.Reset();
            stopwatchInputNet.Start();

            stopwatchInputLocal.Reset();
            stopwatchInputLocal.Start();

            OnStart();
            IsRoundRunning = true;
            IsPaused = false;
            StartTick();
        }

        public void Stop()
        {
            OnStop();
            IsRoundRunning = false;
        }

        /// <summary>
        /// Stopping the stopwatches freezes ElapsedMilliseconds, so scheduled tick times do not
        /// come due during the pause.
        /// </summary>
        public void Pause()
        {
            stopwatchInputNet.Stop();
            stopwatchInputLocal.Stop();

            OnPause();
            IsPaused = true;
        }

        public void Resume()
        {
            stopwatchInputNet.Start();
            stopwatchInputLocal.Start();

            OnResume();
            IsPaused = false;
            StartTick();
        }

        /// <summary>
        /// Stopwatch.Reset also stops timing, so a later Start is needed. IsPaused and the
        /// callbacks are left unchanged.
        /// </summary>
        public void Reset()
        {
            stopwatchInputLocal.Reset();
            stopwatchInputNet.Reset();
            IsRoundRunning = false;
            TickCountInputNet = 0;
            TickCountInputLocal = 0;
            lastTickTimeInputNet = 0;
            lastTickTimeInputLocal = 0;
        }


        public virtual void OnDataReceived(byte code, Dictionary<object, object> content, int senderId) { }

        public virtual void TickNet() { }

        public virtual void TickLocal() { }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }


        protected abstract void OnTickFixedUpdate();

        protected abstract void OnTickUpdate();

        public virtual void NetPeerTick(int peerId) { }


        /// <summary>
        /// True only when the slowest peer has reported past the current net tick. With
        /// TickCountInputNet 4, peer counts {6, 5} give true and {6, 4} give false. An empty list
        /// leaves int.MaxValue and returns true.
        /// </summary>
        protected bool HasAllPeerTick(List<Peer> peers)
        {
            int lowestTickCount = int.MaxValue;
            for (int i = peers.Count - 1; i >= 0; i--)
            {
                if (peers[i].TickCount < lowestTickCount)
                {
                    lowestTickCount = peers[i].TickCount;
                }
            }

            return lowestTickCount > TickCountInputNet;
        }

        /// <summary>
        /// Checks the hashes stored for the previous tick, so tick 0 always passes. The first
        /// peer's hash becomes the reference, and a zero reference is replaced by the next peer's
        /// hash. Zero hashes are never compared, so {0, 7, 7} and {7, 0} pass while {7, 9} fails.
        /// </summary>
        protected bool VerifyHashes(int tick, List<Peer> peers)
        {
            if (tick > 0)
            {
                bool first = true;
                ulong comparisonHash = 0;
                ulong newHash = 0;
                foreach (var peer in peers)
                {
                    newHash = skyNetManager.GetNetFrameSync(peer.Id, tick - 1).hash;
                    if (first || comparisonHash == 0)
                    {
                        first = false;
                        comparisonHash = newHash;
                    }
                    else
                    {
                        if (newHash != 0 && comparisonHash != newHash)
                        {
                            // On mismatch the local state of that tick is broadcast under code 5
                            // before returning, and only the first mismatch is sent.
                            string state = skyNetManager.GetLocalFrameSync(tick - 1).state;
                            Dictionary<object, object> data = new Dictionary<object, object>();
                            data[(byte)5] = state;
                            skyNetManager.SendData((byte)5, data, null, true);
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
