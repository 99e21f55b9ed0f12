/*
 * Recycles List<T> instances through one static stack per element type, guarded by a lock. Get
 * pops a stored list or creates one with capacity 16, and Dispose clears the list and pushes it
 * back. A list must therefore not be used after Dispose, and disposing it twice would put it in
 * the pool twice. The constructor is private, so all instances come from Get.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.Common
{
    public class PooledList<T> : List<T>, IDisposable
    {
        private PooledList(int capacity): base(capacity) {}

        private static readonly Stack<PooledList<T>> _pool;
        private static readonly object _poolLock;

        static PooledList()
        {
            _pool = new Stack<PooledList<T>>(128);
            _poolLock = new object();
        }

        public static PooledList<T> Get()
        {
            lock (_poolLock)
            {
                return _pool.Count > 0
                    ? _pool.Pop()
                    : new PooledList<T>(16);
            }
        }

        /// <summary>
        /// Same as Get, filled with a copy of items.
        /// </summary>
        public static PooledList<T> Get(IEnumerable<T> items)
        {
            PooledList<T> list = Get();
            list.AddRange(items);
            return list;
        }

        public void Dispose()
        {
            // Cleared before pooling so the next Get returns an empty list.
            Clear();

            lock(_poolLock)
            {
                _pool.Push(this);
            }
        }
    }
}
