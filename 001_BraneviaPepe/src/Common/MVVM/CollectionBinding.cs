/*
 * Binds an enumerable property to pooled child objects, one per element, each made from ItemPrefab
 * and given its element through a ViewModel. If the prefab lives under this object, Awake treats
 * it as a hidden template and records its sibling position. The item list is created on first use.
 * SetValue resizes the pool to the collection's size, gives each item its element, records one
 * InjectedObjectData per element, and can toggle this object off and on so its children run their
 * activation logic again. The lookup methods then map a child object or an index back to its
 * element's injected property bindings or command methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Branevia.Patterns.ObjectPool;
using Branevia.UI.Base.Data;
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;
using UnityEngine.Events;

namespace Branevia.Pepe.Common.MVVM
{
	[BindingTypes(new[]
	{
		typeof(System.Collections.IEnumerable)
	})]
	public class CollectionBinding : Binding
	{
		// Pool list that calls OnHide on an item's ViewModel before the base list disposes of it.
		public class CollectionBindingItemList : PoolableList
		{
			public override void Dispose(Component item)
			{
				var viewModel = item.GetComponent<ViewModel>();
				if (viewModel != null)
				{
					viewModel.OnHide();
				}
				base.Dispose(item);
			}
		}

		[Tooltip("Set whether we'll disable and re-enable all objects when calling SetValue")]
		public bool RefreshObjects = true;
		
		[Tooltip("The prefab that will be instantiated for each item in the bound collection")]
		public GameObject ItemPrefab;

		// Passed to SetValue when the view model hides, which leaves zero active items.
		private static readonly object[] _emptyArray = new object[0];

		protected CollectionBindingItemList _itemsList;
		private readonly List<InjectedObjectData> _injectedObjects = new List<InjectedObjectData>();
		protected bool _isTemplateObject;
		private bool _isSettingValue;
		private int _baseSiblingIndex;

		protected override void Awake()
		{
			base.Awake();
			
			if (ItemPrefab == null)
			{
				Branevia.Util.DebugLog.Warning("CollectionBinding has no itemPrefab assigned so it won't do anything", Branevia.Util.ELogCategory.Uncategorized, this);
			}
			else if (ItemPrefab.transform.IsChildOf(gameObject.transform))
			{
				// A prefab that is a child of this object is the template itself: it stays
				// inactive, and items are placed starting at its sibling index.
				ItemPrefab.SetActive(false);
				_isTemplateObject = true;
				_baseSiblingIndex = ItemPrefab.transform.GetSiblingIndex();
			}

			if (_viewModel != null)
			{
				_viewModel.OnHideEvent += OnHideEvent;
			}
		}

		private void OnHideEvent()
		{
			SetValue(_emptyArray);
		}

		private void InitializeList()
		{
			if (_itemsList != null)
			{
				return;
			}

			_itemsList = new CollectionBindingItemList
			{
				Parent = transform,
				Template = ItemPrefab != null ? ItemPrefab.transform : null
			};
		}

		protected override void OnDestroy()
		{
			if (_itemsList != null)
			{
				foreach (var item in _itemsList)
				{
					Destroy(item.gameObject);
				}
			}

			base.OnDestroy();
			
			if (_viewModel != null)
			{
				_viewModel.OnHideEvent -= OnHideEvent;
			}
		}

		protected override void SetValue(object val)
		{
			InitializeList();
			
			// A call made while another SetValue is still running returns at once.
			if (_isSettingValue) { return; }
			_isSettingValue = true;


			// The previous InjectedObjectData entries are disposed before new ones are made, so
			// the list only ever holds entries for the latest value.
			for (int i = 0; i < _injectedObjects.Count; ++i)
			{
				_injectedObjects[i].Dispose();
			}
			_injectedObjects.Clear();

			var value = val as System.Collections.IEnumerable;
			if (value != null && ItemPrefab != null)
			{
				// An object array is used as it is; any other IEnumerable is copied once so it can
				// be counted and indexed.
				object[] collection = value as object[] ?? value.Cast<object>().ToArray();
				
				// The template is made active while the pool is resized and is hidden again
				// afterwards.
				if (_isTemplateObject)
				{
					ItemPrefab.SetActive(true);
				}

				// Every current item gets OnHide before it is reused, so an item that keeps its
				// slot is hidden first and then given new data.
				for (int i = 0; i < _itemsList.Count; i++)
				{
					ViewModel viewModel = _itemsList[i].GetComponent<ViewModel>();
					if (viewModel != null)
					{
						viewModel.OnHide();
					}
				}

				_itemsList.SetActiveCount(collection.Length);
				
				for (int i = 0; i < collection.Length; i++)
				{
					ViewModel viewModel = _itemsList[i].GetComponent<ViewModel>();

					if (viewModel != null)
					{
						viewModel.SetData(collection[i]);
					}
					_injectedObjects.Add(new InjectedObjectData(collection[i]));

					// Example: with the template at sibling index 3, items 0, 1 and 2 go to
					// indices 3, 4 and 5, keeping collection order.
					_itemsList[i].transform.SetSiblingIndex(_baseSiblingIndex + i);
				}

				if (_isTemplateObject)
				{
					ItemPrefab.SetActive(false);
				}

				// Every ActiveBinding under this object, including inactive ones, is switched on
				// after the data is set.
				var bindings = GetComponentsInChildren<ActiveBinding>(true);

				foreach (var t in bindings)
				{
					t.gameObject.SetActive(true);
				}

				if (RefreshObjects)
				{
					// Trigger OnActivated for every injected object to run their ActiveBindings for the updated data
					this.gameObject.SetActive(false);
					this.gameObject.SetActive(true);

					// OnShow runs after the toggle, once per element, in collection order.
					for (int i = 0; i < collection.Length; i++)
					{
						ViewModel viewModel = _itemsList[i].GetComponent<ViewModel>();
						if (viewModel != null)
						{
							viewModel.OnShow();
						}
					}
				}
			}
			else
			{
				// A null or non-enumerable value, or a missing ItemPrefab, hides all pooled items.
				_itemsList.SetActiveCount(0);
			}

			_isSettingValue = false;
		}

		private int GetObjectIndex(GameObject obj)
		{
			InitializeList();
			// Finds the item whose transform contains obj, checking only slots that have injected
			// data. Returns -1 when there is no match.
			for (int i = 0; i < _itemsList.Count && i < _injectedObjects.Count; i++)
			{
				if (obj.transform.IsChildOf(_itemsList[i].transform)) { return i; }
			}

			return -1;
		}

		public InjectedPropertyBinding GetInjectedPropertyBinding(Component component, string propertyName)
		{
			return GetInjectedPropertyBinding(component.gameObject, propertyName);
		}

		public InjectedPropertyBinding GetInjectedPropertyBinding(GameObject obj, string propertyName)
		{
			int index = GetObjectIndex(obj);
			if (index >= 0)
			{
				return GetInjectedPropertyBinding(index, propertyName);
			}

			return null;
		}

		public InjectedPropertyBinding GetInjectedPropertyBinding(int index, string propertyName)
		{
			// An index outside either the item list or the injected data returns null.
			if (index < 0 || index >= _itemsList.Count || index >= _injectedObjects.Count)
			{
				return null;
			}

			// Property names are compared with FullName ignoring case, and the first match wins.
			return _injectedObjects[index].InjectedPropertyBindings.FirstOrDefault(injectedBinding => injectedBinding.FullName.Equals(propertyName, StringComparison.OrdinalIgnoreCase));
		}

		public MethodInfo GetCommandBinding(GameObject obj, string methodName, out object targetObject)
		{
			targetObject = null;
			int index = GetObjectIndex(obj);
			if (index >= 0)
			{
				return GetCommandBinding(index, methodName, out targetObject);
			}

			return null;
		}

		public MethodInfo GetCommandBinding(int index, string methodName, out object targetObject)
		{
			targetObject = null;
			if (index < 0 || index >= _itemsList.Count || index >= _injectedObjects.Count)
			{
				return null;
			}

			Type type = GetElementType();
			if (type == null)
			{
				return null;
			}

			// A method name that starts with the bound property name and a dot is cut to the part
			// after the dot. For example, "Items.Buy" with property "Items" becomes "Buy".
			if (methodName.StartsWith(_bindingPropertyName + "."))
			{
				methodName = methodName.Substring(_bindingPropertyName.Length + 1);
			}

			return ViewModel.FindMethod(type, _injectedObjects[index].TargetObject, methodName, out targetObject);
		}

		private Type GetElementType()
		{
			if (_bindingInfo == null)
			{
				// The binding info is looked up once and reused on later calls.
				_bindingInfo = this.GetPropertyBindingByName(false);
			}

			if (_bindingInfo == null)
			{
				return null;
			}

			// The element type is the first generic argument of the bound property's type, for
			// example int for List<int>. A non-generic type gives null, and GetCommandBinding then
			// returns null.
			Type type = _bindingInfo.PropertyBindingInstance.Type;
			Type[] arguments = type.GetGenericArguments();
			if (arguments.Length < 1)
			{
				return null;
			}

			return arguments[0];
		}
	}
}
