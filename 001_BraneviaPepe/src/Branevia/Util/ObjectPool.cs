/*
 * Keeps reusable instances of T on a stack so callers can fetch and recycle them instead of
 * building new ones. The constructor fills the stack through the generator. FetchInstance pops an
 * instance, or creates one when the stack is empty, and runs the fetch hook either way.
 * RecycleInstance runs the recycle hook before pushing the instance back.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Util
{
    public class ObjectPool<T>
    {
        #region Private data

        private readonly Stack<T> _pool;
        private readonly Func<T> _objectGenerator;
        private readonly Action<T> _onFetch;
        private readonly Action<T> _onRecycle;

        #endregion

        #region Constructors

        public ObjectPool(Func<T> objectGenerator, Action<T> onFetch, Action<T> onRecycle, int initialInstanceCount)
        {
            _objectGenerator = objectGenerator;
            // Null hooks become no-op lambdas, so fetch and recycle can call them without null
            // checks.
            _onFetch = onFetch ?? (a => { });
            _onRecycle = onRecycle ?? (a => { });

            _pool = new Stack<T>(initialInstanceCount);

            for (int i = 0; i < initialInstanceCount; i++)
            {
                _pool.Push(_objectGenerator());
            }
        }

        #endregion

        #region Public methods

        public T FetchInstance()
        {
            if (_pool.Count > 0)
            {
                T t = _pool.Pop();

                _onFetch(t);

                return t;
            }

            T newT = _objectGenerator();

            _onFetch(newT);

            return newT;
        }

        public void RecycleInstance(T t)
        {
            _onRecycle(t);

            _pool.Push(t);
        }

        #endregion
    }
}
