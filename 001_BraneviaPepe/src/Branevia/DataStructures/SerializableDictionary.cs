using System;
using System.Collections.Generic;

namespace Branevia.DataStructures
{
    /// <summary>
    /// A dictionary that can be filled from serialized data as a list of pairs.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public void Add(KeyValuePair<TKey, TValue> pair)
        {
            Add(pair.Key, pair.Value);
        }
    }
}
