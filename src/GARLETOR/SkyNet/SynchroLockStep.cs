/*
 * Lock-step clock driven by the per-frame coroutine: each frame it checks whether the local tick
 * or the net tick is due by its stopwatch. A local tick runs only while it is fewer than
 * MaxTickDivergence ticks (after a slack of 2) ahead of the net tick. Its interval stretches or
 * shrinks with that lead. A net tick runs only when every peer has reported it, then verifies
 * hashes. Its interval follows the recent average from NetStatistics, never below 90% of the base.
 */
using ExitGames.Client.Photon;
using UnityEngine;

namespace GARLETOR.SkyNet
{
    //tick = discrete time slice
    //Timer1 ==> Local input
    //Timer2 ==> Remote input 

    public class SynchroLockStep : SynchroBase
    {
        /// <summary>
        /// Stopwatch times in milliseconds at which the next tick is due. OnStart sets both to 0,
        /// so the first check ticks at once.
        /// </summary>
        private long nextTickTimeInputNet;

        private long nextTickTimeInputLocal;

        private int tickIntervalInputLocalCurrent;

        private int tickIntervalInputNetCurrent;

        private NetStatistics statistics;

        private int tickDivergence;


        /// <summary>
        /// With the defaults a local tick stops after running 10 ticks ahead of the net tick, since
        /// the lead minus 2 must stay below 8.
        /// </summary>
        public SynchroLockStep(SkyNetManager skyNetManager, int tickIntervalMilisec = 125)
            : base(skyNetManager, tickIntervalMilisec)
        {
            MaxTickDivergence = 8;
            TickDivergenceAdjustMultiplier = 0.1f;
            statistics = NetStatistics.GetInstance();
        }

        public int MaxTickDivergence { get; set; }

        public float TickDivergenceAdjustMultiplier { get; set; }


        protected override void OnStart()
        {
            tickIntervalInputLocalCurrent = TickIntervalInputLocal;
            tickIntervalInputNetCurrent = TickIntervalInputNet;
            nextTickTimeInputLocal = 0;
            nextTickTimeInputNet = 0;
        }


        protected override void OnTickFixedUpdate()
        {
        }

        protected override void OnTickUpdate()
        {
            UpdateInputLocal();
            UpdateInputNet();
        }

        /// <summary>
        /// Example with local count 12 and net count 2: the divergence is 10 - 2 = 8, which is not
        /// below 8, so IsLocalInputStopped is set and the counters stay put until net ticks catch
        /// up.
        /// </summary>
        private void UpdateInputLocal()
        {
            long currentTimeMili = stopwatchInputLocal.ElapsedMilliseconds;
            if (currentTimeMili >= nextTickTimeInputLocal)
            {
                tickDivergence = TickCountInputLocal - TickCountInputNet;
                tickDivergence -= 2;
                if (tickDivergence < MaxTickDivergence)
                {
                    if (OnBeforeTick != null)
                    {
                        OnBeforeTick(TickCountInputLocal);
                    }

                    // Scheduling from the previous due time, not the current time, keeps late
                    // frames from adding drift to the local timeline.
                    lastTickTimeInputLocal = nextTickTimeInputLocal;
                    // Base 125, divergence 3, multiplier 0.1 gives 125 + 37 = 162 ms. A divergence
                    // of -2 gives 100 ms, so a trailing client ticks faster.
                    tickIntervalInputLocalCurrent = CalculateLocalTickInterval(tickDivergence);
                    nextTickTimeInputLocal = lastTickTimeInputLocal + tickIntervalInputLocalCurrent;
                    IsLocalInputStopped = false;
                    if (OnTick != null)
                    {
                        OnTick(TickCountInputLocal);
                    }

                    TickCountInputLocal++;
                }
                else
                {
                    IsLocalInputStopped = true;
                }
            }
        }

        private void UpdateInputNet()
        {
            long currentTimeMili = stopwatchInputNet.ElapsedMilliseconds;
            if (currentTimeMili >= nextTickTimeInputNet)
            {
                if (HasAllPeerTick(peerGroup.Peers))
                {
                    if (OnNetTick != null)
                    {
                        OnNetTick(TickCountInputNet);
                    }
                    // Unlike local ticks, net ticks schedule from the actual time, so waiting on
                    // peers pushes later net ticks back.
                    lastTickTimeInputNet = currentTimeMili;
                    tickIntervalInputNetCurrent = CalculateNetTickInterval();
                    nextTickTimeInputNet = currentTimeMili + tickIntervalInputNetCurrent;

                    if (!VerifyHashes(TickCountInputNet, peerGroup.Peers))
                    {
                        if (OnDesync != null)
                        {
                            OnDesync();
                        }
                    }
                    TickCountInputNet++;
                    IsNetLag = false;
                }
                else
                {
                    IsNetLag = true;
                }
            }
        }

        private int CalculateLocalTickInterval(int tickDivergence)
        {
            int tickIntervalChange = (int)(TickIntervalInputLocal * tickDivergence * TickDivergenceAdjustMultiplier);
            return TickIntervalInputLocal + tickIntervalChange;
        }

        /// <summary>
        /// With base 125: an average of 300 (over 250) resets to 125, an average of 150 (over
        /// 137.5) gives 135, and an average of 130 keeps 125. Without enough samples the base is
        /// used. The result is floored at 112.
        /// </summary>
        private int CalculateNetTickInterval()
        {
            int recentAvgMs;
            if (!statistics.NetTickStatistics.CalculateRecentAvg(out recentAvgMs))
            {
                return TickIntervalInputNet;
            }

            int nextTickIntervalMs;
            if (recentAvgMs > TickIntervalInputNet * 2)
            {
                nextTickIntervalMs = (int)(TickIntervalInputNet * 1);
            }
            else if (recentAvgMs > TickIntervalInputNet * 1.1)
            {
                nextTickIntervalMs = (int)(recentAvgMs * 0.9);
            }
            else
            {
                nextTickIntervalMs = TickIntervalInputNet;
            }
            if (nextTickIntervalMs < TickIntervalInputNet * 0.9)
            {
                return (int)(TickIntervalInputNet * 0.9);
            }
            return nextTickIntervalMs;
        }
    }
}
