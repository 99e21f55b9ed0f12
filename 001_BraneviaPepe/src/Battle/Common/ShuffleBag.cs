/*
 * A random draw without repeats: each Next call takes one item from the undrawn part of the list
 * until the bag runs out, and can then refill itself. The backing list holds the undrawn items at
 * indexes 0 to the cursor and the drawn items after it. Next swaps the chosen item to the cursor
 * position and moves the cursor down. Add, Remove, Clear and RemoveAt reset the cursor, so every
 * item can be drawn again. Weighted adds store repeated copies of an item, so it comes up more
 * often.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Flow.Validator;

namespace Branevia.Pepe.Battle.Common
{
    public class ShuffleBag<T> : IList<T>
    {
        private readonly List<T> _data;

        private readonly List<T> _tempList;

        /// <summary>
        /// Index of the last undrawn item. The parameterless constructor leaves it at 0.
        /// </summary>
        private int _currentLast;
        public ShuffleBag()
        {
            _data = new List<T>();
            _tempList = new List<T>();
        }

        public ShuffleBag(IList<T> collection)
        {
            _data = new List<T>(collection);
            _tempList = new List<T>();
            ResetCursor();
        }

        /// <summary>
        /// Each item is stored itemWeight times. For example, {a, b} with weight 3 gives six
        /// entries and a cursor of 5.
        /// </summary>
        public ShuffleBag(IList<T> collection, int itemWeight)
        {
            _data = new List<T>();
            _tempList = new List<T>();
            for (var i = 0; i < itemWeight; i++)
            {
                _data.AddRange(collection);
            }
            ResetCursor();
        }

        public IEnumerator GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        public void Add(T item, long weight)
        {
            for (long i = 0; i < weight; i++)
            {
                Add(item);
            }
        }

        public void Add(T item)
        {
            _data.Add(item);
            ResetCursor();
        }

        public void Clear()
        {
            _data.Clear();
            ResetCursor();
        }

        public bool Contains(T item)
        {
            return _data.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (var t in _data)
            {
                array.SetValue(t, arrayIndex);
                arrayIndex++;
            }
        }

        public bool Remove(T item)
        {
            var ret = _data.Remove(item);
            ResetCursor();
            return ret;
        }

        public int Count
        {
            get { return _data.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(T item)
        {
            return _data.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            _data.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _data.RemoveAt(index);
            ResetCursor();
        }

        public T this[int index]
        {
            get { return _data[index]; }
            set { _data[index] = value; }
        }

        public T Next(IPrankRandomNumberGenerator rng, Predicate<T> condition = null, bool resetBagIfEmpty = true)
        {
            // At cursor 0 only index 0 is still undrawn. At -1 nothing is left.
            if (_currentLast < 1)
            {
                if (resetBagIfEmpty)
                {
                    // After this reset the call still returns _data[0] with no swap, and the next
                    // call draws from the full list.
                    _currentLast = _data.Count - 1;
                }
                if (_data.Count < 1 || _currentLast < 0) 
                    return default(T);
                if (condition != null && !condition(_data[0]))
                    return default(T);
                // Moves the cursor from 0 to -1, so later calls return default until the cursor is
                // reset.
                if (!resetBagIfEmpty)
                    _currentLast--;
                return _data[0];
            }

            int randomIndex;
            if (condition == null)
            {
                randomIndex = rng.GetRandomInt(0, _currentLast + 1);
            }
            else
            {
                // Only undrawn items are filtered. If none match, the cursor stays where it is.
                _tempList.Clear();
                _tempList.AddRange(_data.Take(_currentLast + 1).Where(x => condition(x)));
                
                if (_tempList.Count == 0)
                    return default(T);

                var randomResult = _tempList[rng.GetRandomInt(0, _tempList.Count)];

                // The match came from the undrawn prefix, so the first equal entry also lies
                // inside that prefix.
                randomIndex = _data.IndexOf(randomResult);
            }

            // Swaps the drawn item into the cursor slot. For example, with cursor 4 and
            // randomIndex 1, indexes 1 and 4 trade places and the cursor becomes 3.
            var ret = _data[randomIndex];
            _data[randomIndex] = _data[_currentLast];
            _data[_currentLast] = ret;
            _currentLast--;
            return ret;
        }

        public void ResetCursor()
        {
            _currentLast = _data.Count - 1;
        }
    }
}
