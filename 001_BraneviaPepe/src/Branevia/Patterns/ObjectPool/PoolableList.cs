using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Branevia.Patterns.ObjectPool
{
    /// <summary>
    /// The active copies of a template under a parent, reusing the copies it has put away:
    /// SetActiveCount shows the first n copies (making more when needed) and puts the others away;
    /// a copy destroyed meanwhile is dropped.
    /// </summary>
    [Serializable]
    public class PoolableList<T> : IEnumerable<T> where T : Component
    {
        public T Template;
        public Transform Parent;

        private readonly List<T> _active = new List<T>();
        private readonly Stack<T> _pool = new Stack<T>();

        public int Count
        {
            get { return _active.Count; }
        }

        public T this[int index]
        {
            get { return _active[index]; }
        }

        public void SetActiveCount(int count)
        {
            // A copy destroyed while shown (a claimed goal's card) is no longer one of them.
            _active.RemoveAll(item => item == null);
            while (_active.Count > count)
            {
                T item = _active[_active.Count - 1];
                _active.RemoveAt(_active.Count - 1);
                Dispose(item);
            }

            while (_active.Count < count)
            {
                T item = null;
                while (item == null && _pool.Count > 0)
                {
                    item = _pool.Pop();
                }

                if (item == null)
                {
                    item = Object.Instantiate(Template, Parent);
                }

                item.gameObject.SetActive(true);
                _active.Add(item);
            }
        }

        /// <summary>
        /// Puts the copy away (hidden) for reuse.
        /// </summary>
        public virtual void Dispose(T item)
        {
            if (item == null)
            {
                return;
            }

            _active.Remove(item);
            item.gameObject.SetActive(false);
            if (!_pool.Contains(item))
            {
                _pool.Push(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _active.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A PoolableList of any kind of component.
    /// </summary>
    [Serializable]
    public class PoolableList : PoolableList<Component>
    {
    }
}
