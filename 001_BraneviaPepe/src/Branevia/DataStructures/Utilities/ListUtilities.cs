using System;
using System.Collections.Generic;
using Branevia.DataStructures.Utilities.Sorting;

namespace Branevia.DataStructures.Utilities
{
    public static class ListUtilities
    {
        /// <summary>
        /// Sorts the list in place with the given algorithm.
        /// </summary>
        public static void Sort<T>(this IList<T> list, Comparison<T> comparison, SortingAlgorithms algorithm)
        {
            if (list == null || list.Count < 2)
            {
                return;
            }

            T[] items = new T[list.Count];
            list.CopyTo(items, 0);
            MergeSort(items, new T[items.Length], 0, items.Length, comparison);
            for (int i = 0; i < items.Length; i++)
            {
                list[i] = items[i];
            }
        }

        /// <summary>
        /// Grows the list with fill values until it holds at least count items.
        /// </summary>
        public static void EnsureCapacity<T>(List<T> list, int count, T fill)
        {
            while (list.Count < count)
            {
                list.Add(fill);
            }
        }

        private static void MergeSort<T>(T[] items, T[] buffer, int start, int end, Comparison<T> comparison)
        {
            if (end - start < 2)
            {
                return;
            }

            int middle = (start + end) / 2;
            MergeSort(items, buffer, start, middle, comparison);
            MergeSort(items, buffer, middle, end, comparison);

            int left = start;
            int right = middle;
            for (int i = start; i < end; i++)
            {
                // Taking from the left half on ties keeps equal items in their order.
                if (right >= end || (left < middle && comparison(items[left], items[right]) <= 0))
                {
                    buffer[i] = items[left++];
                }
                else
                {
                    buffer[i] = items[right++];
                }
            }

            Array.Copy(buffer, start, items, start, end - start);
        }
    }
}
