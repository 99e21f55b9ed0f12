/*
 * Vertical pooled strategy that lays out the initial window around a target index and mutes scroll
 * handling for a setup period. SetValue unpacks ListAndIndexData, stores the index and passes the
 * items to the base strategy. It then starts a coroutine through EventProxy that re-enables scroll
 * handling after _setupTime seconds. GetStartEndIndices centers the first visible window on the
 * target index.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll.Strategies
{
    public class IndexCenteredPooledScrollableBindingVerticalStrategy<TItemViewModel, TItem> : PooledScrollableBindingVerticalStrategy<TItemViewModel, TItem>
        where TItemViewModel : ViewModel
    {
        private readonly float _setupTime;

        private int _targetIndex;
        private bool _enableScrollChange;

        public IndexCenteredPooledScrollableBindingVerticalStrategy(float setupTime)
        {
            _setupTime = setupTime;
        }

        public override void SetValue(object obj)
        {
            // Scroll handling is muted before the new list is laid out; a value that is not
            // ListAndIndexData leaves it muted.
            _enableScrollChange = false;

            var data = obj as ListAndIndexData<TItem>;
            if (data != null)
            {
                _targetIndex = data.Index;
                base.SetValue(data.Items);
                EventProxy.StartCoroutine(EnableScrollListener());
            }
        }

        protected override BoundIndices GetStartEndIndices(IList<TItem> itemsList)
        {
            // The Y pivot is set to 1 through SetScrollRectYPivot before the indices are computed.
            SetScrollRectYPivot(1f);

            int increment = 1;

            int totalItemsOnScreen = Mathf.Min(GetScreenItemsCount(), itemsList.Count);
            // Centers the window on the target, clamped to the list. With 20 items, 5 visible and
            // target 10, start is clamp(10 - 2, 0, 15) = 8 and end is 12; with 3 items, the window
            // is 0 to 2.
            int startItemIndex = itemsList.Count < totalItemsOnScreen
                                     ? 0
                                     : Mathf.Clamp(_targetIndex - (totalItemsOnScreen / 2), 0, itemsList.Count - totalItemsOnScreen);
            int endItemIndex = Mathf.Min(startItemIndex + (totalItemsOnScreen - 1), itemsList.Count - 1);
            return new BoundIndices(startItemIndex, endItemIndex, increment);
        }

        protected override void OnScrollRectValueChanged(Vector2 newRectValue)
        {
            if (_enableScrollChange)
            {
                base.OnScrollRectValueChanged(newRectValue);
            }
        }

        private IEnumerator EnableScrollListener()
        {
            // WaitForSeconds uses scaled time, so a time scale of 0 keeps the listener muted.
            yield return new WaitForSeconds(_setupTime);
            _enableScrollChange = true;
        }
    }
}
