using System;
using System.Threading;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Samples the managed memory in use at a fixed interval and logs it (the device's system trace); with a dump
    /// threshold, only samples above it are logged.
    /// </summary>
    public class GARLETORSysTraceAndroid
    {
        static GARLETORSysTraceAndroid s_Instance;

        Timer _timer;
        long _dumpThresholdKB;

        public static GARLETORSysTraceAndroid getInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new GARLETORSysTraceAndroid();
            }
            return s_Instance;
        }

        public void SetDumpThreshold(int thresholdKB)
        {
            _dumpThresholdKB = thresholdKB;
        }

        /// <summary>
        /// Starts (or stops) sampling every intervalMicroseconds.
        /// </summary>
        public void ChangeSampler(bool enabled, int intervalMicroseconds)
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            if (enabled)
            {
                int intervalMilliseconds = Math.Max(1, intervalMicroseconds / 1000);
                _timer = new Timer(Sample, null, 0, intervalMilliseconds);
            }
        }

        void Sample(object state)
        {
            long usedKB = GC.GetTotalMemory(false) / 1024;
            if (usedKB >= _dumpThresholdKB)
            {
                Debug.Log("SysTrace: managed memory " + usedKB + " KB");
            }
        }
    }
}
