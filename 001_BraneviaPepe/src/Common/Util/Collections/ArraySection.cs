/*
 * Wraps part of an array as a fixed-size collection. Every read works through the offset on the
 * shared array, and adding, clearing and removing are refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.Util.Collections
{
    /// <summary>
    /// A read-only view of count items of an array from offset on, without copying them.
    /// </summary>
    public class ArraySection<T> : ICollection<T>
    {
        private readonly T[] _array;
        private readonly int _offset;

        public ArraySection(T[] array, int offset, int count)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // Example: for an array of length 10, offset 3 and count 4 cover indices 3..6 and
            // pass, while offset 8 and count 4 fail.
            if (offset < 0 || count < 0 || offset + count > array.Length)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            _array = array;
            _offset = offset;
            Count = count;
        }

        public int Count { get; private set; }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Contains(T item)
        {
            // The search is limited to the window and uses the default equality comparison.
            return Array.IndexOf(_array, item, _offset, Count) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies Count items from the window into array, starting at arrayIndex. Array.Copy
            // throws if they do not fit.
            Array.Copy(_array, _offset, array, arrayIndex, Count);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Reads the array live, so changes made to it after construction show through.
            for (int i = 0; i < Count; i++)
            {
                yield return _array[_offset + i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Implemented explicitly, so these are reachable only through ICollection&lt;T&gt;, and
        /// they throw, which matches IsReadOnly.
        /// </summary>
        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException();
        }
    }
}
