/*
 * Turns a bound collection into an endless vertical list inside the parent ScrollRect. SetValue
 * orders the item views so item 0 sits in the middle and sets the scroll position to the centre.
 * Every scroll change then runs the cycling handlers. They move the child at one end to the other
 * end, shift the position back by one item, and step the selected index, reporting it to a method
 * found by name on a parent ViewModel. Update adds a spring pull towards the centre once free
 * scrolling has slowed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Branevia.Pepe.Common.MVVM;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	public class CyclingCollectionBinding : CollectionBinding
	{
		/// <summary>
		/// Name of a public instance method, taking one int, that is looked up on the parent
		/// ViewModels and called with each new selected index.
		/// </summary>
		public string IndexSelectionMethod;

		private ScrollRect _scrollRect;

		/// <summary>
		/// Index into the bound collection of the item at the centre; it wraps around at both ends.
		/// </summary>
		private int _selectedIndex;
		private int _objectCount;
		/// <summary>
		/// Normalized scroll distance between two neighbouring items, 1/(count-1); for 5 items it
		/// is 0.25.
		/// </summary>
		private float _normalizedObjectSize;
		/// <summary>
		/// Normalized vertical position that centres item 0: 0.5 for an odd count and half an item
		/// higher for an even one, e.g. 4 items give 0.5 + (1/3)/2 ≈ 0.667.
		/// </summary>
		private float _scrollRectCenterValue;
		/// <summary>
		/// Set while a value change is handled, because the handlers set the scroll position
		/// themselves and that raises onValueChanged again.
		/// </summary>
		private bool _resolvingRectValue;

		private MethodInfo _indexSelectionMethod;
		private ViewModel _indexSelectionViewModel;

		private readonly List<object> _objectList;
		/// <summary>
		/// Scratch list shared by all instances; it is cleared before every use.
		/// </summary>
		private static readonly List<ViewModel> _viewModelList;

		/// <summary>
		/// Reads ScrollRect's non-public dragging flag, so Update and the value handler can tell a
		/// finger drag from free motion.
		/// </summary>
		private static readonly FieldInfo _scrollRectIsDragging = typeof(ScrollRect).GetField("m_Dragging", BindingFlags.Instance | BindingFlags.NonPublic);
		/// <summary>
		/// Non-public accessor for the input module's last pointer data, used to restart a drag
		/// after items moved.
		/// </summary>
		private static readonly MethodInfo _pointerModuleGetLastPointerEventData = typeof(PointerInputModule).GetMethod("GetLastPointerEventData", BindingFlags.Instance | BindingFlags.NonPublic);

		static CyclingCollectionBinding()
		{
			_viewModelList = new List<ViewModel>();
		}

		public float SpringStiffness = 0.25f;
		public float SpringMass = 0.1f;
		public float SpringDamping = 0.015f;

		public CyclingCollectionBinding()
		{
			_objectList = new List<object>();
		}

		protected override void Awake()
		{
			_scrollRect = GetComponentInParent<ScrollRect>();
			_scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
			GetIndexSelectionMethod();
			base.Awake();
		}

		/// <summary>
		/// Takes the first ViewModel on this object or its parents, inactive ones included, that
		/// has a matching public method. A type with several overloads of that name throws
		/// AmbiguousMatchException and is skipped. If none matches, selection changes are not
		/// reported.
		/// </summary>
		private void GetIndexSelectionMethod()
		{
			_viewModelList.Clear();
			GetComponentsInParent(true, _viewModelList);

			for (int i = 0; i < _viewModelList.Count; i++)
			{
				var viewModel = _viewModelList[i];
				MethodInfo mi;
				try
				{
					mi = viewModel.GetType().GetMethod(IndexSelectionMethod, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
				}
				catch (AmbiguousMatchException)
				{
					continue;
				}

				if (mi != null)
				{
					_indexSelectionMethod = mi;
					_indexSelectionViewModel = viewModel;
					break;
				}
			}
		}

		private void InvokeIndexSelectionMethod(int newIndex)
		{
			if (_indexSelectionMethod == null)
			{
				return;
			}
			_indexSelectionMethod.Invoke(_indexSelectionViewModel, new object[] { newIndex });
		}

		[UsedImplicitly]
		private void Update()
		{
			// Velocity in normalized units per second; multiplied by the item count it is roughly
			// items per second.
			var velocity = _scrollRect.velocity.y / _scrollRect.content.sizeDelta.y;
			// The spring acts only when not dragging, not stopped and slower than half an item per
			// second, so a fast fling keeps its momentum.
			if ((bool)_scrollRectIsDragging.GetValue(_scrollRect) || Mathf.Abs(velocity * _objectCount) > 0.5f || Mathf.Approximately(_scrollRect.velocity.y, 0))
				return;
			// Distance from the centre counted in items, e.g. 5 items at position 0.55 give (0.5 -
			// 0.55) × 5 = -0.25.
			var diplacement = (_scrollRectCenterValue - _scrollRect.verticalNormalizedPosition) * _objectCount;
			
			var dampVel = velocity * _objectCount;
			var springForce = GetSpringForce(diplacement, dampVel, SpringStiffness, SpringDamping);
			// Continuing that example with velocity.y 10 and content height 1000: velocity 0.01,
			// force 0.0625 - 0.015 × 0.05 = 0.06175, new velocity (0.01 + 0.06175 × 0.1) × 1000 ≈
			// 16.2.
			var newVel = (velocity + springForce * SpringMass) * _scrollRect.content.sizeDelta.y;

			_scrollRect.velocity = new Vector2(_scrollRect.velocity.x, newVel);
		}

		private static float GetSpringForce(float displacement, float velocity, float stiffness, float damping)
		{
			var springForce = -1 * (stiffness * displacement);
			return springForce - (damping * velocity);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged);
		}

		protected override void SetValue(object val)
		{
			base.SetValue(val);
			// A null value leaves the previous items, order and selection untouched.
			if (val == null)
			{
				return;
			}

			_objectList.Clear();
			_objectList.AddRange(((IEnumerable)val).Cast<object>());
			_objectCount = _objectList.Count;
			_normalizedObjectSize = 1.0f / (_objectCount - 1);
            _scrollRectCenterValue = 0.5f + ((1 - (_objectCount%2)) * (_normalizedObjectSize * 0.5f));
			// The centre position is set later through EventProxy and is skipped if the ScrollRect
			// has been destroyed by then.
			EventProxy.InvokeNextFrame(() =>
			{
				if (_scrollRect)
				{
					_scrollRect.verticalNormalizedPosition = _scrollRectCenterValue;
				}
			});

			// Moves the upper half to the end first and then items 0 to count/2. For 5 items this
			// gives the order 3, 4, 0, 1, 2 after any children that are not moved, so item 0 lands
			// in the middle.
			for (int i = _objectCount / 2 + 1; i < _objectCount; i++)
			{
				_itemsList[i].transform.SetAsLastSibling();
			}

			for (int k = 0; k <= _objectCount / 2; k++)
			{
				_itemsList[k].transform.SetAsLastSibling();
			}

			// A new collection always starts with item 0 selected.
			_selectedIndex = 0;
	        InvokeIndexSelectionMethod(_selectedIndex);
		}

		void OnScrollRectValueChanged(Vector2 rectValue)
		{
			if (_resolvingRectValue)
			{
				return;
			}

			_resolvingRectValue = true;

			// HandleCyclingDown runs only when HandleCyclingUp moved nothing; despite its name,
			// noCycle is true when items did move.
			bool noCycle = HandleCyclingUp(rectValue) || HandleCyclingDown(rectValue);
			// During a drag, begin-drag and drag events are sent again with the last pointer data,
			// so the ongoing drag works from the shifted position.
			if (noCycle && (bool)_scrollRectIsDragging.GetValue(_scrollRect))
			{
				//HACK: reset draging state
				int pointerId = Input.touchCount > 0 ? 0 : PointerInputModule.kMouseLeftId;
				PointerEventData lastPointerData = (PointerEventData)_pointerModuleGetLastPointerEventData.Invoke(EventSystem.current.currentInputModule, new object[] { pointerId });
				ExecuteEvents.Execute(_scrollRect.gameObject, lastPointerData, ExecuteEvents.beginDragHandler);
				ExecuteEvents.Execute(_scrollRect.gameObject, lastPointerData, ExecuteEvents.dragHandler);
			}

			_resolvingRectValue = false;
		}

		bool HandleCyclingUp(Vector2 rectValue)
		{
			// Above the centre by more than half an item. For example, with 5 items the threshold
			// is 0.625; at position 0.9 two children move (0.9 → 0.65 → 0.4) and the selection
			// goes 0 → 4 → 3.
			if (rectValue.y > (_scrollRectCenterValue + (_normalizedObjectSize * 0.5f)))
			{
				while (rectValue.y > (_scrollRectCenterValue + (_normalizedObjectSize * 0.5f)))
				{
                    // The last child goes to index 1, so the child at index 0 is not cycled by
                    // either handler.
                    transform.GetChild(transform.childCount - 1).SetSiblingIndex(1);
					rectValue.y -= _normalizedObjectSize;
					_selectedIndex = (int)Mathf.Repeat(_selectedIndex - 1, _objectCount);
				}

                // The ViewModel is told once, after all steps.
                InvokeIndexSelectionMethod(_selectedIndex);

				// Applies the shifted position while keeping the velocity the rect had before.
				var velocity = _scrollRect.velocity;
				_scrollRect.normalizedPosition = rectValue;
				_scrollRect.velocity = velocity;
				return true;
			}
			return false;
		}

		bool HandleCyclingDown(Vector2 rectValue)
		{
			// Mirror of HandleCyclingUp: below the centre by more than half an item, the child at
			// index 1 goes to the end and the selection steps forward.
			if (rectValue.y < _scrollRectCenterValue - _normalizedObjectSize * 0.5f)
			{
				while (rectValue.y < _scrollRectCenterValue - _normalizedObjectSize * 0.5f)
				{
                    transform.GetChild(1).SetSiblingIndex(transform.childCount - 1);
					rectValue.y += _normalizedObjectSize;
					_selectedIndex = (int)Mathf.Repeat(_selectedIndex + 1, _objectCount);
				}

                InvokeIndexSelectionMethod(_selectedIndex);

				var velocity = _scrollRect.velocity;
				_scrollRect.normalizedPosition = rectValue;
				_scrollRect.velocity = velocity;
				return true;
			}
			return false;
		}
	}
}
