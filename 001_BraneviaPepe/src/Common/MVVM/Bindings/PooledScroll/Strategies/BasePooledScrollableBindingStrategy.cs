/*
 * Shared pool logic for pooled scroll strategies. Init instantiates MaximumItemsActive inactive
 * copies of the prefab into the scroll content, pushes them onto a stack and subscribes to scroll
 * changes. SetValue routes a full List<TItem> to InitializeList and a single TItem to AddItem.
 * Each scroll change runs HandleCycling under a re-entrancy guard; when items were cycled during a
 * drag, the drag is restarted from the last pointer event. Clear returns every active view model
 * to the pool.
 */
using System.Collections.Generic;
using System.Reflection;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll.Strategies
{
    public abstract class BasePooledScrollableBindingStrategy<TItemViewModel, TItem>
        where TItemViewModel : ViewModel
    {
        /// <summary>
        /// Non-public PointerInputModule method, looked up by reflection once for all instances,
        /// that returns the last event for a pointer ID.
        /// </summary>
        protected static readonly MethodInfo _pointerModuleGetLastPointerEventData = typeof(PointerInputModule)
            .GetMethod("GetLastPointerEventData", BindingFlags.Instance | BindingFlags.NonPublic);
        /// <summary>
        /// Argument arrays for that call: 0 is the first touch and -1 is the left mouse button.
        /// </summary>
        protected static readonly object[] _touchPointerId = { 0 };
        protected static readonly object[] _mousePointerId = { -1 };
        protected readonly Stack<TItemViewModel> _itemViewModelPool;
        protected readonly List<TItemViewModel> _activeItemViewModelList;
        /// <summary>
        /// Every bound item; the view models show only a window of this list.
        /// </summary>
        protected readonly List<TItem> _allItems;
        protected PepeScrollRect _scrollRect;
        protected PooledScrollableBinding<TItemViewModel, TItem> _binding;
        /// <summary>
        /// True while a scroll change is being handled, so that nested value-changed calls raised
        /// during cycling return immediately.
        /// </summary>
        protected bool _isHandlingPoolCycling;

        private RectTransform _scrollRectTransform;
        private RectTransform _prefabRectTransform;

        protected BasePooledScrollableBindingStrategy()
        {
            _itemViewModelPool = new Stack<TItemViewModel>();
            _activeItemViewModelList = new List<TItemViewModel>();
            _allItems = new List<TItem>();
        }

        public void Init(PepeScrollRect scrollRect, PooledScrollableBinding<TItemViewModel, TItem> binding)
        {
            _scrollRect = scrollRect;
            _scrollRectTransform = _scrollRect.GetComponent<RectTransform>();
            _binding = binding;
            _prefabRectTransform = _binding.ViewModelPrefab.GetComponent<RectTransform>();

            _scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
            // The prefab is deactivated before cloning, so every pooled copy starts inactive.
            _binding.ViewModelPrefab.gameObject.SetActive(false);
            for (int i = 0; i < _binding.MaximumItemsActive; i++)
            {
                var itemViewModel = GameObject.Instantiate(_binding.ViewModelPrefab, scrollRect.content);
                _itemViewModelPool.Push(itemViewModel);
            }
        }

        public abstract void OnEnable();

        public virtual void SetValue(object obj)
        {
            // Only a concrete List<TItem> replaces the list; any other IList, or a value of an
            // unrelated type, is ignored.
            var list = obj as List<TItem>;
            if (list != null)
            {
                InitializeList(list);
                return;
            }
            if (obj is TItem)
            {
                AddItem((TItem)obj);
            }
        }

        protected abstract void InitializeList(IList<TItem> itemsList);
        protected abstract void AddItem(TItem item);

        protected virtual void OnScrollRectValueChanged(Vector2 newRectValue)
        {
            if (_isHandlingPoolCycling)
            {
                return;
            }
            _isHandlingPoolCycling = true;

            var itemWasCycled = HandleCycling(newRectValue);
            // After a cycle during a drag, begin-drag and drag are sent again with the last
            // pointer data for touch 0 or the mouse, so the drag continues from the current
            // pointer state.
            if (itemWasCycled && _scrollRect.IsDragging)
            {
                object[] pointerId = Input.touchCount > 0 ? _touchPointerId : _mousePointerId;
                PointerEventData lastPointerEventData = (PointerEventData)_pointerModuleGetLastPointerEventData.Invoke(
                    EventSystem.current.currentInputModule, pointerId
                );
                ExecuteEvents.Execute(_scrollRect.gameObject, lastPointerEventData, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(_scrollRect.gameObject, lastPointerEventData, ExecuteEvents.dragHandler);
            }

            _isHandlingPoolCycling = false;
        }

        protected abstract bool HandleCycling(Vector2 newRectValue);

        protected int GetScreenItemsCount()
        {
            // Rounds up so a partly visible row counts: a 500-unit viewport with 120-unit items
            // gives 5.
            var screenItems = Mathf.CeilToInt(_scrollRectTransform.rect.height / _prefabRectTransform.rect.height);
            return screenItems;
        }

        /// <summary>
        /// Hides each active view model and pushes it back onto the pool before emptying the active
        /// list.
        /// </summary>
        protected void Clear()
        {
            _allItems.Clear();

            for (int i = 0; i < _activeItemViewModelList.Count; i++)
            {
                _activeItemViewModelList[i].gameObject.SetActive(false);
                _itemViewModelPool.Push(_activeItemViewModelList[i]);
            }
            _activeItemViewModelList.Clear();
        }
    }
}
