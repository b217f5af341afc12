/*
 * Runs OnServiceTick on a background thread roughly every TickDelayMilliseconds until
 * EndServiceTick clears the loop flag, using a Stopwatch to subtract each tick's run time from the
 * delay.
 */
using System.Diagnostics;
using System.Threading;
using System;

namespace online.common.services.photon
{
    public class PhotonServiceThread : IPhotonServiceTicker
    {
        public PhotonServiceThread(int tickDelayMilliseconds)
        {
            TickDelayMilliseconds = tickDelayMilliseconds;
            _stopwatch = new Stopwatch();
            OnServiceTick = () => {};
        }

        public Action OnServiceTick { get; set; }

        private Thread _serviceThread;
        private bool _serviceCondition;
        private Stopwatch _stopwatch;

        public int TickDelayMilliseconds { get; set; }

        public void BeginServiceTick()
        {
            _serviceCondition = true;
            var threadStart = new ThreadStart(ServiceLoop);
            // A background thread does not keep the process alive once the other threads finish.
            _serviceThread = new Thread(threadStart) {IsBackground = true};
            _serviceThread.Start();
            _stopwatch.Start();
        }

        public void EndServiceTick()
        {
            // The loop exits only after its current tick and sleep finish; the thread is not
            // joined.
            _serviceCondition = false;
        }

        private void ServiceLoop()
        {
            while (_serviceCondition)
            {
                long beginElapsed = _stopwatch.ElapsedMilliseconds;

                // Prevent _stopwatch from overflowing.
                if (beginElapsed >= int.MaxValue) 
                {
                    _stopwatch.Reset();
                    _stopwatch.Start();
                    beginElapsed = _stopwatch.ElapsedMilliseconds;
                }

                OnServiceTick();

                long endElapsed = _stopwatch.ElapsedMilliseconds;
                long executionMilliseconds = endElapsed - beginElapsed;
                // With a 15 ms delay, a 4 ms tick sleeps 11 ms, while a 20 ms tick gives -5 and
                // the next tick starts at once, so ticks never overlap but can fall behind.
                long sleepTime = TickDelayMilliseconds - executionMilliseconds;

                if (sleepTime > 0)
                {
                    Thread.Sleep((int) sleepTime);
                }
            }

            _stopwatch.Stop();
        }
    }
}
