/*
 * Small generic helpers for the sim: clamping, shuffling with a given generator, summing ints and
 * sorting in place. The shuffle and sort change the list they are given rather than returning a
 * new one.
 */
using System;
using System.Collections.Generic;

namespace Lornetro
{
    public static class SimUtils
    {
        /// <summary>
        /// Clamp(5, 0, 3) returns 3 and Clamp(-1, 0, 3) returns 0; min is tested first, so if min
        /// exceeds max a low value still comes back as min.
        /// </summary>
        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (value.CompareTo(max) > 0)
            {
                return max;
            }
            return value;
        }

        // Fisher-Yates with the sim's own generator, so that replays shuffle alike.
        public static void ShuffleList<T>(Mono.Random rng, IList<T> list)
        {
            // Works down from the end, each pass settling position i from the items at 0 to i; an
            // empty or one-item list is left untouched.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = rng.Next(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }

        public static int SumOfList(IList<int> list)
        {
            int sum = 0;
            for (int i = 0; i < list.Count; i++)
            {
                sum += list[i];
            }
            return sum;
        }

        // Stable: equal items keep their order.
        public static void InsertionSort<T>(IList<T> list, Comparison<T> comparison)
        {
            for (int i = 1; i < list.Count; i++)
            {
                T item = list[i];
                int j = i - 1;
                // Shifting only while the left item compares greater leaves equal items in order;
                // e.g. [3,1,2]: i=1 gives [1,3,2], then i=2 moves 3 right and puts 2 at index 1.
                while (j >= 0 && comparison(list[j], item) > 0)
                {
                    list[j + 1] = list[j];
                    j--;
                }
                list[j + 1] = item;
            }
        }
    }
}
