using System;
using System.Collections.Generic;

namespace Branevia.DataStructures
{
    /// <summary>
    /// A Dictionary that returns itself, emptied, to a per-type static pool on Dispose, as the
    /// battle's PooledList does for lists; use with using and don't keep references after disposal.
    /// </summary>
    public class PooledDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
    {
        private static readonly Stack<PooledDictionary<TKey, TValue>> _pool = new Stack<PooledDictionary<TKey, TValue>>();

        private PooledDictionary() {}

        public static PooledDictionary<TKey, TValue> Get()
        {
            lock (_pool)
            {
                return _pool.Count > 0 ? _pool.Pop() : new PooledDictionary<TKey, TValue>();
            }
        }

        public void Dispose()
        {
            Clear();
            lock (_pool)
            {
                _pool.Push(this);
            }
        }
    }
}
