/*
 * Keeps a limited set of item view models on screen in a horizontal scroll rect and moves them
 * between the two ends of the content as the user scrolls. Each move takes a view model from the
 * base class's pool first and otherwise recycles the one at the far end. InitializeList fills the
 * first window from the left or right end, AddItem appends data and may show it at the right end,
 * and HandleCycling shifts the window while the normalized position is outside 0.3 to 0.7.
 * _topItemIndex and _botItemIndex bracket the indices in _allItems shown by
 * _activeItemViewModelList, whose order matches the content's sibling order.
 * _isHandlingPoolCycling is held true while a list is built and cleared a few update callbacks
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Branevia.Util;

namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll.Strategies
{
    public class PooledScrollableBindingHorizontalStrategy<TItemViewModel, TItem> : BasePooledScrollableBindingStrategy<TItemViewModel, TItem>
        where TItemViewModel : ViewModel
    {
        /// <summary>
        /// Index in _allItems of the leftmost shown item; _botItemIndex is the rightmost one,
        /// inclusive.
        /// </summary>
        private int _topItemIndex;
        private int _botItemIndex;

        /// <summary>
        /// Set when MoveToRight is requested while the object is inactive, so that OnEnable can run
        /// it later.
        /// </summary>
        private bool _moveToRightOnEnable;
        /// <summary>
        /// Number of update callbacks ReenableCycling lets pass before it clears
        /// _isHandlingPoolCycling.
        /// </summary>
        private int _reenableCyclingCountdown;

        public PooledScrollableBindingHorizontalStrategy()
        {
        }

        public void MoveToRight()
        {
            // Unity can't start a coroutine on an inactive GameObject, so in that case the request
            // is stored until OnEnable.
            if (_binding.gameObject.activeInHierarchy)
            {
                _binding.StartCoroutine(MoveToRightCR());
            }
            else
            {
                _moveToRightOnEnable = true;
            }
        }

        private IEnumerator MoveToRightCR()
        {
            // Gives the content a frame to lay out newly added items before its width is compared.
            yield return null;

            // Falls back to the scroll rect's own RectTransform when no viewport is assigned.
            var viewport = _scrollRect.viewport != null ? _scrollRect.viewport : (RectTransform)_scrollRect.transform;

            // Reapplies position 1 (the right end) every two frames until it reads above 0.999. It
            // stops at once when the content is no wider than the viewport, since there is nothing
            // to scroll then.
            do
            {
                _scrollRect.horizontalNormalizedPosition = 1f;
                yield return null;
                yield return null;
            }
            while (_scrollRect.horizontalNormalizedPosition <= 0.999f
                   && _scrollRect.content.rect.width > viewport.rect.width);
        }

        public override void OnEnable()
        {
            // For a left start, the content pivot is placed on its left edge.
            if (_binding.ScrollStartingPosition == EPooledScrollingStartPosition.Left)
            {
                SetScrollRectXPivot(0f);
            }

            // Runs a MoveToRight that was requested while the object was inactive.
            if (_moveToRightOnEnable)
            {
                _moveToRightOnEnable = false;
                MoveToRight();
            }
        }

        protected override bool HandleCycling(Vector2 newRectValue)
        {
            // The left side is tried first, and the right side runs only when the left did
            // nothing, so one call moves items in one direction.
            return HandleCyclingLeft(newRectValue) || HandleCyclingRight(newRectValue);
        }

        private bool HandleCyclingRight(Vector2 newRectValue)
        {
            var hasHandledCyclingDown = false;

            // Cycles toward the right while the view is past 70% and unshown items remain beyond
            // _botItemIndex.
            var handleCyclingDown = newRectValue.x > 0.7f && _botItemIndex < _allItems.Count - 1;

            if (handleCyclingDown)
            {
                hasHandledCyclingDown = true;

                // Places the content pivot on its right edge, the side that stays fixed when the
                // content's size changes.
                SetScrollRectXPivot(1f);

                if (_allItems.Count == 0)
                {
                    return false;
                }

                do
                {
                    ++_botItemIndex;

                    bool wasItemCreated;
                    TItemViewModel nextItem;

                    // A pooled view model adds to the active set. Otherwise the leftmost active
                    // one is recycled and the window's left bound moves right with it.
                    // wasItemCreated is true only in the pooled case.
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

                    // The item stays inactive while its data is replaced and it moves to the end
                    // of the content, then it is reactivated.
                    nextItem.gameObject.SetActive(false);
                    nextItem.SetData(_allItems[_botItemIndex]);

                    nextItem.transform.SetAsLastSibling();
                    _activeItemViewModelList.Add(nextItem);

                    nextItem.gameObject.SetActive(true);

                    var rect = (RectTransform)nextItem.transform;
                    var width = rect.sizeDelta.x;

                    // dim is the item's share of the content width, for example 100 / 1000 = 0.1.
                    var dim = width / _scrollRect.content.sizeDelta.x;

                    // Only an item moved from the left end pulls the position back by dim, for
                    // example from 0.75 to 0.65. Once the pool is empty, this shift is what brings
                    // the value under 0.7 and ends the loop.
                    if (!wasItemCreated)
                    {
                        newRectValue.x -= dim;
                    }

                    // Velocity is read before the position is set and written back after it, so
                    // the scroll keeps its momentum.
                    var saveVelocity = _scrollRect.velocity;
                    _scrollRect.normalizedPosition = newRectValue;
                    _scrollRect.velocity = saveVelocity;

                    handleCyclingDown = newRectValue.x > 0.7f && _botItemIndex < _allItems.Count - 1;
                }
                while (handleCyclingDown);
            }

            return hasHandledCyclingDown;
        }

        private bool HandleCyclingLeft(Vector2 newRectValue)
        {
            var hasHandledCyclingUp = false;

            // Mirror of the right case: cycles left while the view is under 30% and items exist
            // before _topItemIndex.
            var handleCyclingUp = newRectValue.x < 0.3f && _topItemIndex > 0;

            if (handleCyclingUp)
            {
                hasHandledCyclingUp = true;
                
                // Places the content pivot on its left edge before items are prepended.
                SetScrollRectXPivot(0f);

                if (_allItems.Count == 0)
                {
                    return false;
                }
                
                do
                {
                    --_topItemIndex;

                    bool wasItemCreated;
                    TItemViewModel nextItem;

                    // Takes a pooled view model or recycles the rightmost one, pulling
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
                    var width = rect.sizeDelta.x;

                    var dim = width / _scrollRect.content.sizeDelta.x;

                    // Moving an item from the right end raises the position by its share, for
                    // example from 0.25 to 0.35.
                    if(!wasItemCreated)
                    {
                        newRectValue.x += dim;
                    }                    
                    
                    var saveVelocity = _scrollRect.velocity;
                    _scrollRect.normalizedPosition = newRectValue;
                    _scrollRect.velocity = saveVelocity;

                    handleCyclingUp = newRectValue.x < 0.3f && _topItemIndex > 0;
                }
                while (handleCyclingUp);
                
            }

            return hasHandledCyclingUp;
        }

        protected override void InitializeList(IList<TItem> itemsList)
        {
            // The flag stays set across the rebuild. The finally block arranges for it to be
            // cleared, even when the list is empty or the rebuild throws.
            _isHandlingPoolCycling = true;
            try
            {
                Clear();

                // The early return for an empty list still passes through the finally block below.
                if (itemsList.Count <= 0) return;

                ResetScrollRect();

                var indices = GetStartEndIndices(itemsList);

                // Walks from the start index to the end index inclusive, in either direction, and
                // stops when i steps one past the end.
                for (var i = indices.StartItemIndex; i != indices.EndItemIndex + indices.Increment; i += indices.Increment)
                {
                    var itemViewModel = _itemViewModelPool.Count > 0
                        ? _itemViewModelPool.Pop()
                        : Object.Instantiate(_binding.ViewModelPrefab, _scrollRect.content);

                    itemViewModel.SetData(itemsList[i]);
                    itemViewModel.OnShow();

                    // For a right start, indices are visited from last to first and each item is
                    // inserted at the front. Both the sibling order and the active list therefore
                    // still run left to right in data order.
                    switch (_binding.ScrollStartingPosition)
                    {
                        case EPooledScrollingStartPosition.Right:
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

                // top and bot are the smaller and larger bound, for example 6 and 9 for a right
                // start with 10 items and 4 active.
                _topItemIndex = indices.StartItemIndex < indices.EndItemIndex ? indices.StartItemIndex : indices.EndItemIndex;
                _botItemIndex = indices.StartItemIndex < indices.EndItemIndex ? indices.EndItemIndex : indices.StartItemIndex;

                if (_binding.ScrollStartingPosition == EPooledScrollingStartPosition.Right)
                {
                    MoveToRight();
                }
            }
            finally
            {
                // ReenableCycling sees 2, then 1, then clears the flag on its third call. Removing
                // the listener before adding it keeps a single registration when InitializeList
                // runs again before the countdown ends.
                _reenableCyclingCountdown = 2;
                EventProxy.OnUpdate.RemoveListener(ReenableCycling);
                EventProxy.OnUpdate.AddListener(ReenableCycling);
            }
        }
        /// <summary>
        /// Called from EventProxy.OnUpdate, and it unregisters itself once the flag is cleared.
        /// </summary>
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

            // New data is always stored. It gets a view model only when nothing is shown yet, or,
            // for a right start, when the view is near the right end.
            var shouldAddToActiveList = _activeItemViewModelList.Count <= 0;

            if (!shouldAddToActiveList && _binding.ScrollStartingPosition == EPooledScrollingStartPosition.Right)
            {
                // The threshold is 1 divided by the number of shown items. With 5 shown it is 0.2,
                // so the item is shown only above position 0.8.
                var maximumThreshold = 1f / _activeItemViewModelList.Count;

                // Near the right end the horizontal position is within the threshold of 1.
                if (_scrollRect.horizontalNormalizedPosition > 1f - maximumThreshold)
                {
                    shouldAddToActiveList = true;
                }
            }

            if (shouldAddToActiveList)
            {
                var isFirstView = _activeItemViewModelList.Count <= 0;
                // On the first view, both indices end at the new item's index: top is Count - 1
                // and bot is top - 1, which the increment below raises to top.
                if (isFirstView)
                {
                    _topItemIndex = _allItems.Count - 1;
                    _botItemIndex = _topItemIndex - 1;
                }

                ++_botItemIndex;

                TItemViewModel botItemViewModel;
                // Uses the pool first, a new instance for the first view, and otherwise recycles
                // the leftmost item.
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

                // Scrolls so that the new rightmost item is visible.
                MoveToRight();
            }
        }

        private BoundIndices GetStartEndIndices(IList<TItem> itemsList)
        {
            int startItemIndex;
            int endItemIndex;
            int increment;

            switch (_binding.ScrollStartingPosition)
            {
                case EPooledScrollingStartPosition.Right:
                    // With 10 items and MaximumItemsActive 4, a right start gives start 9, end 6
                    // and step -1, while the default gives 0, 3 and +1. On shorter lists the end
                    // is clamped into range.
                    startItemIndex = Mathf.Max(0, itemsList.Count - 1);
                    endItemIndex = Mathf.Max(startItemIndex - _binding.MaximumItemsActive + 1, 0);
                    increment = -1;
                    break;

                default:
                    increment = 1;
                    startItemIndex = 0;
                    endItemIndex = Mathf.Min(startItemIndex + _binding.MaximumItemsActive - 1, itemsList.Count - 1);
                    break;
            }

            return new BoundIndices(startItemIndex, endItemIndex, increment);
        }

        private void SetScrollRectXPivot(float value)
        {
            var pivot = _scrollRect.content.pivot;
            pivot.x = value;
            _scrollRect.content.pivot = pivot;
        }

        /// <summary>
        /// Puts the pivot and the scroll position on the starting edge before the first window is
        /// built.
        /// </summary>
        private void ResetScrollRect()
        {
            switch (_binding.ScrollStartingPosition)
            {
                case EPooledScrollingStartPosition.Right:
                    SetScrollRectXPivot(1f);
                    _scrollRect.horizontalNormalizedPosition = 1f;
                    break;

                default:
                    SetScrollRectXPivot(0f);
                    _scrollRect.horizontalNormalizedPosition = 0f;
                    break;
            }
        }
    }
}
