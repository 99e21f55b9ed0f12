using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.Common
{
    /// <summary>
    /// A List that returns itself to a per-type static pool on Dispose; use with using and don't
    /// keep references after disposal.
    /// </summary>
    internal class BattlePooledList<T> : List<T>, IDisposable
    {
        private BattlePooledList(int capacity): base(capacity) {}

        private static readonly Stack<BattlePooledList<T>> _pool;
        private static readonly object _poolLock;

        static BattlePooledList()
        {
            _pool = new Stack<BattlePooledList<T>>(128);
            _poolLock = new object();
        }

        /// <summary>
        /// Thread-safe; reuses a pooled list or creates one with capacity 16.
        /// </summary>
        public static BattlePooledList<T> Get()
        {
            lock (_poolLock)
            {
                return _pool.Count > 0
                    ? _pool.Pop()
                    : new BattlePooledList<T>(16);
            }
        }

        public void Dispose()
        {
            // Cleared before pooling so the next user starts empty and held items can be
            // collected.
            Clear();

            lock(_poolLock)
            {
                _pool.Push(this);
            }
        }
    }
}
