using System.Collections.Generic;

namespace Branevia.DataStructures
{
    /// <summary>
    /// A dictionary of lists: each key has one list, made empty on its first Get and filled in
    /// place by the caller.
    /// </summary>
    public class ListDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        public List<TValue> Get(TKey key)
        {
            List<TValue> list;
            if (!TryGetValue(key, out list))
            {
                list = new List<TValue>();
                Add(key, list);
            }

            return list;
        }
    }
}
