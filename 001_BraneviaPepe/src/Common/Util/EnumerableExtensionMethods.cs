/*
 * Sequence helpers: a lazy DistinctBy, and a list comparison that can first sort both lists by a
 * key and then checks them pair by pair with a caller-supplied predicate. The shorter IsSameList
 * overloads both end in the ref overload, and the first one passes no sort key.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.Util
{
    public static class EnumerableExtensionMethods
    {
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Keeps the first element seen for each key, in source order, and yields it as
            // enumeration proceeds.
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
                if (seenKeys.Add(keySelector(element)))
                    yield return element;
        }

        public static bool IsSameList<T>(this List<T> list1, List<T> list2, Func<T, T, bool> diffCriteria)
        {
            return list1.IsSameList<T, string>(list2, diffCriteria, null);
        }

        public static bool IsSameList<T, T2>(this List<T> list1, List<T> list2, Func<T, T, bool> diffCriteria, Func<T, T2> sortCriteria) where T2 : IComparable
        {
            return list1.IsSameList(ref list2, diffCriteria, sortCriteria);
        }

        public static bool IsSameList<T, T2>(this List<T> list1, ref List<T> list2, Func<T, T, bool> diffCriteria, Func<T, T2> sortCriteria) where T2 : IComparable
        {
            // This is a reference comparison, so two nulls count as the same list.
            if (list1 == list2)
                return true;

            if (list1 == null || list2 == null || list1.Count != list2.Count)
                return false;

            // Both caller lists are sorted in place. List.Sort is not stable, so items with equal
            // keys may pair up differently. Example: [3,1] and [1,3] match when sorted by value,
            // but not when unsorted.
            if (sortCriteria != null)
            {
                list1.Sort((x, y) => sortCriteria(x).CompareTo(sortCriteria(y)));
                list2.Sort((x, y) => sortCriteria(x).CompareTo(sortCriteria(y)));
            }

            for (int i = 0; i < list2.Count; i++)
            {
                if (!diffCriteria(list1[i], list2[i]))
                    return false;
            }

            return true;
        }
    }
}
