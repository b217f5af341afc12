/*
 * Keeps one lazily created instance that holds a rolling window of the last 16 samples, in
 * milliseconds. Samples drops the oldest values once it is over capacity and averages what
 * remains. ResetStaticVariables discards the instance, so the next GetInstance starts empty.
 */
using System.Collections.Generic;

namespace GARLETOR.SkyNet
{
    /// <summary>
    /// Timings of the network session: the intervals between the ticks received from peers.
    /// </summary>
    public class NetStatistics
    {
        /// <summary>
        /// The most recent samples (milliseconds) of one measure.
        /// </summary>
        public class Samples
        {
            readonly int _capacity;
            readonly Queue<int> _values = new Queue<int>();

            public Samples(int capacity)
            {
                _capacity = capacity;
            }

            public void Add(int value)
            {
                _values.Enqueue(value);
                // A loop rather than a single dequeue keeps the count within capacity; with a
                // capacity of 0, every value is dropped right away.
                while (_values.Count > _capacity)
                {
                    _values.Dequeue();
                }
            }

            public bool CalculateRecentAvg(out int average)
            {
                average = 0;
                if (_values.Count == 0)
                {
                    // With no samples, the method returns false and the average stays 0.
                    return false;
                }

                // The sum is kept in a long so that many large samples cannot overflow. The
                // division truncates: samples of 10, 11 and 11 sum to 32, and 32 / 3 gives 10.
                long sum = 0;
                foreach (int value in _values)
                {
                    sum += value;
                }
                average = (int)(sum / _values.Count);
                return true;
            }
        }

        const int k_RecentSamples = 16;

        static NetStatistics s_Instance;

        public readonly Samples NetTickStatistics = new Samples(k_RecentSamples);

        public static NetStatistics GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new NetStatistics();
            }
            return s_Instance;
        }

        public static void ResetStaticVariables()
        {
            s_Instance = null;
        }
    }
}
