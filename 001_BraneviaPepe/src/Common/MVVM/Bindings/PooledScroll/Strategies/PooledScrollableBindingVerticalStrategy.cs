/*
 * Keeps a limited set of item view models on screen in a vertical scroll rect, where a normalized
 * y of 1 is the top and 0 is the bottom. Items cycle upward while y is above 0.7 and downward
 * while it is below 0.3, taking a view model from the pool first and otherwise recycling the one
 * at the opposite end. InitializeList fills the first window from the top or the bottom, with
 * GetStartEndIndices also setting the content pivot for that start. AddItem appends data and may
 * show it at the bottom. _isHandlingPoolCycling is held true while a list is built and cleared a
 * few update callbacks later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Branevia.Util;

namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll.Strategies
{
    public class PooledScrollableBindingVerticalStrategy<TItemViewModel, TItem> : BasePooledScrollableBindingStrategy<TItemViewModel, TItem>
        where TItemViewModel : ViewModel
    {
        /// <summary>
        /// Index in _allItems of the topmost shown item; _botItemIndex is the lowest one,
        /// inclusive.
        /// </summary>
        private int _topItemIndex;
        private int _botItemIndex;

        /// <summary>
        /// Set when MoveToBottom is requested while the binding is inactive; OnEnable consumes it.
        /// </summary>
        private bool _moveToBottomOnEnable;
        /// <summary>
        /// Number of update callbacks ReenableCycling lets pass before it clears
        /// _isHandlingPoolCycling.
        /// </summary>
        private int _reenableCyclingCountdown;

        public PooledScrollableBindingVerticalStrategy()
        {
            
        }

        public void MoveToBottom()
        {
            // The coroutine runs on EventProxy, but it is still deferred to OnEnable while the
            // binding is inactive.
            if (_binding.gameObject.activeInHierarchy)
            {
                EventProxy.StartCoroutine(MoveToBottomCR());
            }
            else
            {
                _moveToBottomOnEnable = true;
            }
        }

        private IEnumerator MoveToBottomCR()
        {
            yield return null;

            // Sets y to 0, the bottom, every two frames until it reads below 0.001.
            do
            {
                _scrollRect.verticalNormalizedPosition = 0f;
                yield return null;
                yield return null;
            }
            while (_scrollRect.verticalNormalizedPosition >= 0.001f);
        }

        public override void OnEnable()
        {
            // For a bottom start, the content pivot is placed on its bottom edge.
            if (_binding.ScrollStartingPosition == EPooledScrollingStartPosition.Bottom)
            {
                SetScrollRectYPivot(0f);
            }

            if (_moveToBottomOnEnable)
            {
                _moveToBottomOnEnable = false;
                MoveToBottom();
            }
        }

        protected override bool HandleCycling(Vector2 newRectValue)
        {
            // The upward direction is tried first, and the downward one runs only when the upward
            // did nothing.
            return HandleCyclingUp(newRectValue) || HandleCyclingDown(newRectValue);
        }

        private bool HandleCyclingUp(Vector2 newRectValue)
        {
            var hasHandledCyclingUp = false;

            // A y above 0.7 is near the top. Items cycle up while data remains before
            // _topItemIndex.
            var handleCyclingUp = newRectValue.y > 0.7f && _topItemIndex > 0;

            if (handleCyclingUp)
            {
                hasHandledCyclingUp = true;

                // Places the pivot on the bottom edge, the side that stays fixed when the content
                // height changes.
                SetScrollRectYPivot(0f);

                if (_allItems.Count == 0)
                {
                    return false;
                }

                do
                {
                    --_topItemIndex;

                    bool wasItemCreated;
                    TItemViewModel nextItem;

                    // Takes a pooled view model or recycles the bottommost one, pulling
                    // _botItemIndex back by one.
                    if (_itemViewModelPool.Count > 0)
                    {
                        wasItemCreated = true;
                        nextItem = _itemViewModelPool.Pop();
                    }
                    else
                    {
                        wasItemCreated = false;
                        --_botItemIndex;
                        var indexToPop = _activeItemViewModelList.Count - 1;
                        nextItem = _activeItemViewModelList[indexToPop];
                        _activeItemViewModelList.RemoveAt(indexToPop);
                    }

                    nextItem.gameObject.SetActive(false);
                    nextItem.SetData(_allItems[_topItemIndex]);

                    nextItem.transform.SetAsFirstSibling();
                    _activeItemViewModelList.Insert(0, nextItem);
                    nextItem.gameObject.SetActive(true);

                    var rect = (RectTransform)nextItem.transform;
                    var height = rect.sizeDelta.y;

                    // dim is the item's share of the content height, for example 80 / 800 = 0.1.
                    var dim = height / _scrollRect.content.sizeDelta.y;

                    // An item recycled from the bottom lowers y by dim, for example from 0.75 to
                    // 0.65. Once the pool is empty, this shift ends the loop.
                    if (!wasItemCreated)
                    {
                        newRectValue.y -= dim;
                    }

                    var saveVelocity = _scrollRect.velocity;
                    _scrollRect.normalizedPosition = newRectValue;
                    _scrollRect.velocity = saveVelocity;

                    handleCyclingUp = newRectValue.y > 0.7f && _topItemIndex > 0;
                }
                while (handleCyclingUp);
            }

            return hasHandledCyclingUp;
        }
        private bool HandleCyclingDown(Vector2 newRectValue)
        {
            var hasHandledCyclingDown = false;

            // A y below 0.3 is near the bottom. Items cycle down while data remains after
            // _botItemIndex.
            var handleCyclingDown = newRectValue.y < 0.3f && _botItemIndex < _allItems.Count - 1;

            if (handleCyclingDown)
            {
                hasHandledCyclingDown = true;

                // Places the pivot on the top edge before items are appended.
                SetScrollRectYPivot(1f);

                if (_allItems.Count == 0)
                {
                    return false;
                }

                do
                {
                    ++_botItemIndex;

                    bool wasItemCreated;
                    TItemViewModel nextItem;

                    // Takes a pooled view model or recycles the topmost one, moving _topItemIndex
                    // down by one.
                    if (_itemViewModelPool.Count > 0)
                    {
                        wasItemCreated = true;
                        nextItem = _itemViewModelPool.Pop();
                    }
                    else
                    {
                        wasItemCreated = false;
                        ++_topItemIndex;
                        nextItem = _activeItemViewModelList[0];
                        _activeItemViewModelList.RemoveAt(0);
                    }

                    nextItem.gameObject.SetActive(false);
                    nextItem.SetData(_allItems[_botItemIndex]);

                    nextItem.transform.SetAsLastSibling();
                    _activeItemViewModelList.Add(nextItem);
                    nextItem.gameObject.SetActive(true);

                    var rect = (RectTransform)nextItem.transform;
                    var height = rect.sizeDelta.y;

                    var dim = height / _scrollRect.content.sizeDelta.y;

                    if (!wasItemCreated)
                    {
                        // An item recycled from the top raises y, for example from 0.25 to 0.35.
                        newRectValue.y += dim;
                    }

                    var saveVelocity = _scrollRect.velocity;
                    _scrollRect.normalizedPosition = newRectValue;
                    _scrollRect.velocity = saveVelocity;

                    handleCyclingDown = newRectValue.y < 0.3f && _botItemIndex < _allItems.Count - 1;
                }
                while (handleCyclingDown);
            }

            return hasHandledCyclingDown;
        }

        protected override void InitializeList(IList<TItem> itemsList)
        {
            // The flag stays set across the rebuild, and the finally block arranges for it to be
            // cleared even after an early return or an exception.
            _isHandlingPoolCycling = true;
            try
            {
                Clear();

                if (itemsList.Count <= 0) return;

                // The content pivot for the chosen start is also set inside GetStartEndIndices.
                var indices = GetStartEndIndices(itemsList);

                for (var i = indices.StartItemIndex; i != indices.EndItemIndex + indices.Increment; i += indices.Increment)
                {
                    TItemViewModel itemViewModel;

                    if (_itemViewModelPool.Count > 0)
                    {
                        itemViewModel = _itemViewModelPool.Pop();
                    }
                    else
                    {
                        itemViewModel = Object.Instantiate(_binding.ViewModelPrefab, _scrollRect.content);
                    }

                    itemViewModel.SetData(itemsList[i]);
                    itemViewModel.OnShow();

                    // For a bottom start, indices run from last to first and each item is inserted
                    // at the front, so the top-to-bottom order still follows data order.
                    switch (_binding.ScrollStartingPosition)
                    {
                        case EPooledScrollingStartPosition.Bottom:
                            itemViewModel.transform.SetAsFirstSibling();
                            _activeItemViewModelList.Insert(0, itemViewModel);
                            break;

                        default:
                            itemViewModel.transform.SetAsLastSibling();
                            _activeItemViewModelList.Add(itemViewModel);
                            break;
                    }

                    itemViewModel.gameObject.SetActive(true);
                }

                _allItems.AddRange(itemsList);

                // top and bot are the smaller and larger bound of the filled range.
                _topItemIndex = indices.StartItemIndex < indices.EndItemIndex ? indices.StartItemIndex : indices.EndItemIndex;
                _botItemIndex = indices.StartItemIndex < indices.EndItemIndex ? indices.EndItemIndex : indices.StartItemIndex;

                if (_binding.ScrollStartingPosition == EPooledScrollingStartPosition.Bottom)
                {
                    MoveToBottom();
                }
            }
            finally 
            {
                // ReenableCycling sees 2, then 1, then clears the flag on its third call. Removing
                // before adding keeps one registration.
                _reenableCyclingCountdown = 2;
                EventProxy.OnUpdate.RemoveListener(ReenableCycling);
                EventProxy.OnUpdate.AddListener(ReenableCycling);
            }
        }
        private void ReenableCycling()
        {
            if (_reenableCyclingCountdown > 0)
            {
                --_reenableCyclingCountdown;
            }
            else
            {
                _isHandlingPoolCycling = false;
                EventProxy.OnUpdate.RemoveListener(ReenableCycling);
            }
        }

        protected override void AddItem(TItem item)
        {
            _allItems.Add(item);

            // New data is always stored. It is shown only when nothing is shown yet, or, for a
            // bottom start, when the view is near the bottom.
            var shouldAddToActiveList = _activeItemViewModelList.Count <= 0;

            if (!shouldAddToActiveList && _binding.ScrollStartingPosition == EPooledScrollingStartPosition.Bottom)
            {
                // With 4 shown items the threshold is 0.25, so the item is shown only when y is
                // below 0.25.
                var maximumThreshold = 1f / _activeItemViewModelList.Count;

                if (_scrollRect.verticalNormalizedPosition < maximumThreshold)
                {
                    shouldAddToActiveList = true;
                }
            }

            if (shouldAddToActiveList)
            {
                var isFirstView = _activeItemViewModelList.Count <= 0;
                // On the first view, both indices end at Count - 1 after the increment below.
                if (isFirstView)
                {
                    _topItemIndex = _allItems.Count - 1;
                    _botItemIndex = _topItemIndex - 1;
                }

                ++_botItemIndex;

                TItemViewModel botItemViewModel;
                // Uses the pool first, a new instance for the first view, and otherwise recycles
                // the topmost item.
                if (_itemViewModelPool.Count > 0)
                {
                    botItemViewModel = _itemViewModelPool.Pop();
                }
                else if (isFirstView)
                {
                    botItemViewModel = Object.Instantiate(_binding.ViewModelPrefab, _scrollRect.content);
                }
                else
                {
                    ++_topItemIndex; // Add this so we keep track of item index correctly.
                    botItemViewModel = _activeItemViewModelList[0];
                    _activeItemViewModelList.RemoveAt(0);
                }

                botItemViewModel.gameObject.SetActive(false);
                botItemViewModel.SetData(item);

                botItemViewModel.transform.SetAsLastSibling();
                _activeItemViewModelList.Add(botItemViewModel);

                botItemViewModel.gameObject.SetActive(true);

                // Scrolls so that the new bottom item is visible.
                MoveToBottom();
            }
        }

        /// <summary>
        /// With 10 items and MaximumItemsActive 4, a bottom start gives start 9, end 6, step -1 and
        /// pivot y 0, while the default gives 0, 3, +1 and pivot y 1.
        /// </summary>
        protected virtual BoundIndices GetStartEndIndices(IList<TItem> itemsList)
        {
            int startItemIndex;
            int endItemIndex;
            int increment;

            switch (_binding.ScrollStartingPosition)
            {
                case EPooledScrollingStartPosition.Bottom:
                    SetScrollRectYPivot(0f);
                    startItemIndex = Mathf.Max(0, itemsList.Count - 1);
                    endItemIndex = Mathf.Max(startItemIndex - _binding.MaximumItemsActive + 1, 0);
                    increment = -1;
                    break;

                default:
                    SetScrollRectYPivot(1f);
                    increment = 1;
                    startItemIndex = 0;
                    endItemIndex = Mathf.Min(startItemIndex + _binding.MaximumItemsActive - 1, itemsList.Count - 1);
                    break;
            }

            return new BoundIndices(startItemIndex, endItemIndex, increment);
        }

        /// <summary>
        /// Only the y pivot changes; x is kept.
        /// </summary>
        protected void SetScrollRectYPivot(float value)
        {
            var pivot = _scrollRect.content.pivot;
            pivot.y = value;
            _scrollRect.content.pivot = pivot;
        }
    }
}
