using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures.Utilities;

namespace Branevia.Pepe.Common.Util.Collections
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// Grows the list with fill values until it holds at least count items.
        /// </summary>
        public static void EnsureCapacity<T>(this List<T> list, int count, T fill)
        {
            ListUtilities.EnsureCapacity(list, count, fill);
        }

        /// <summary>
        /// Sets the key's value, adding the key when it is new.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
