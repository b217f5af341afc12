/*
 * Turn-based clock with no timed ticks: the int.MaxValue interval and empty coroutine bodies leave
 * ticks to explicit TickLocal and TickNet calls. Both advance the local and net counters together,
 * so they stay equal. TickLocal clears every peer's frame at the current net tick. TickNet, also
 * reached through NetPeerTick for any peer id, clears this peer's frame, fires OnNetTick, verifies
 * hashes and clears the local frame for the new tick.
 */
using ExitGames.Client.Photon;
using UnityEngine;

namespace GARLETOR.SkyNet
{
    public class SynchroTurnBased : SynchroBase
    {
        public SynchroTurnBased(SkyNetManager skyNetManager)
            : base(skyNetManager, int.MaxValue)
        { }
        protected override void OnTickFixedUpdate()
        {
        }


        protected override void OnTickUpdate()
        {
        }

        public override void TickLocal()
        {
            if (OnBeforeTick != null)
            {
                OnBeforeTick(TickCountInputLocal);
            }
            for (int i = peerGroup.Peers.Count - 1; i >= 0; i--)
            {
                skyNetManager.ClearFrame(peerGroup.Peers[i].Id, TickCountInputNet);
            }
            if (OnTick != null)
            {
                OnTick(TickCountInputLocal);
            }
            TickCountInputLocal++;
            TickCountInputNet++;
        }

        public override void NetPeerTick(int peerId)
        {
            TickNet();
        }

        public override void TickNet()
        {
            skyNetManager.ClearFrame(skyNetManager.Peer.Id, TickCountInputNet);
            if (OnNetTick != null)
            {
                OnNetTick(TickCountInputNet);
            }

            // Only the time is recorded here, since turns are not scheduled by the stopwatch.
            lastTickTimeInputNet = stopwatchInputNet.ElapsedMilliseconds;

            if (!VerifyHashes(TickCountInputNet, peerGroup.Peers))
            {
                if (OnDesync != null)
                {
                    OnDesync();
                }
            }
            TickCountInputNet++;
            TickCountInputLocal++;

            skyNetManager.ClearLocalFrame(TickCountInputNet);
        }
    }
}
