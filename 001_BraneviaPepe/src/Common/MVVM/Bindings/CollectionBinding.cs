/*
 * Mirrors an enumerable view-model property as a pooled list of child objects, one per element,
 * each with its own ViewModel given that element. Awake detects whether ItemPrefab is a child
 * template, subscribes to the owning view model's hide event and creates the pool. SetValue
 * resizes the pool, pushes data, orders the siblings and, when RefreshObjects is set, calls OnShow
 * on each item. GetCommandBinding maps a child object or an index back to a method on the element
 * type, so commands raised from an item view reach the matching element.
 */
using System;
using System.Collections;
using System.Reflection;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Patterns.ObjectPool;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(IEnumerable))]
    public class CollectionBinding : Binding
    {
        /// <summary>
        /// The pool calls OnHide on an item's ViewModel before handing the item to the base
        /// PoolableList disposal.
        /// </summary>
        public class CollectionBindingItemList : PoolableList
        {
            public override void Dispose(Component item)
            {
                var vm = item.GetComponent<ViewModel>();
                if (vm != null)
                {
                    vm.OnHide();
                }
                base.Dispose(item);
            }
        }

        [Tooltip("The prefab that will be instantiated for each item in the bound collection")]
        public GameObject ItemPrefab;

        [Tooltip("Set whether we'll disable and re-enable all objects when calling SetValue")]
        public bool RefreshObjects = true;

        public bool ForceReordering;

        protected CollectionBindingItemList _itemsList;
        protected bool _isTemplateObject;
        /// <summary>
        /// Re-entry guard: a SetValue started from inside an item's SetData or OnShow while an
        /// update is running is ignored.
        /// </summary>
        private bool _isSettingValue;
        /// <summary>
        /// Sibling index of the template child. Item i is placed at this index plus i; for example,
        /// with the template at index 2, three items take 2, 3 and 4.
        /// </summary>
        private int _baseSiblingIndex;

        protected override void Awake()
        {
            base.Awake();

            if (ItemPrefab == null)
            {
                Debug.LogWarning("CollectionBinding has no itemPrefab assigned so it won't do anything", this);
            }
            else
            {
                // A prefab that lives under this object is treated as an in-scene template: it is
                // hidden so it never shows as an item, and its position marks where the items
                // start.
                if (ItemPrefab.transform.IsChildOf(gameObject.transform))
                {
                    ItemPrefab.SetActive(false);
                    _isTemplateObject = true;
                    _baseSiblingIndex = ItemPrefab.transform.GetSiblingIndex();
                }
            }

            // Forwarding the hide event lets each pooled item's view model run its own OnHide.
            if (_viewModel != null)
            {
                _viewModel.OnHideEvent += OnHideEvent;
            }

            InitializeList();
        }

        private void OnHideEvent()
        {
            for (int i = 0; i < _itemsList.Count; i++)
            {
                var vm = _itemsList[i].GetComponent<ViewModel>();
                if (vm != null)
                {
                    vm.OnHide();
                }
            }
        }

        /// <summary>
        /// Called from Awake, SetValue and GetObjectIndex, so whichever runs first creates the
        /// pool; later calls keep it. Template is null when no prefab is set.
        /// </summary>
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

        /// <summary>
        /// Each pooled item is disposed, which runs its OnHide, and its GameObject is destroyed
        /// before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_itemsList != null)
            {
                for (int i = 0; i < _itemsList.Count; i++)
                {
                    _itemsList.Dispose(_itemsList[i]);
                    Destroy(_itemsList[i].gameObject);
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

            if (_isSettingValue)
            {
                return;
            }

            _isSettingValue = true;

            IEnumerable enumerable = val as IEnumerable;
            if (enumerable != null && ItemPrefab != null)
            {
                // Arrays are counted by Length. Other enumerables are walked once to count and
                // again to fill, so they must yield the same sequence both times; a List of 3
                // elements is enumerated twice, giving itemCount 3.
                IEnumerable objectsArray = enumerable as object[];
                int itemCount = 0;
                if (objectsArray != null)
                {
                    itemCount = ((object[])objectsArray).Length;
                }
                else
                {
                    objectsArray = enumerable;
                    foreach (object _ in objectsArray)
                        itemCount++;
                }

                // The template stays active for the length of the update, which affects copies
                // taken from it, and is hidden again at the end.
                if (_isTemplateObject)
                {
                    ItemPrefab.SetActive(true);
                }

                // Adjusts the pool so that indexes 0 to itemCount - 1 can be used in the loop
                // below.
                _itemsList.SetActiveCount(itemCount);

                int idx = 0;
                foreach (object obj in objectsArray)
                {
                    var viewModel = _itemsList[idx].GetComponent<ViewModel>();
                    if (viewModel != null)
                    {
                        viewModel.SetData(obj);
                    }
                    _itemsList[idx].transform.SetSiblingIndex(_baseSiblingIndex + idx);

                    ++idx;
                }

                // Every ActiveBinding under this object, inactive ones included, has its
                // GameObject switched on after the data is set.
                var activeBindings = GetComponentsInChildren<ActiveBinding>(true);
                foreach (var item in activeBindings)
                {
                    item.gameObject.SetActive(true);
                }

                if (RefreshObjects)
                {
                    // Turning the whole object off and on runs OnDisable and OnEnable again on it
                    // and its active children.
                    if (ForceReordering)
                    {
                        gameObject.SetActive(false);
                        gameObject.SetActive(true);
                    }

                    // OnShow runs only for the itemCount items in use, in order.
                    for (int i = 0; i < itemCount; ++i)
                    {
                        var viewModel = _itemsList[i].GetComponent<ViewModel>();
                        if (viewModel != null)
                        {
                            viewModel.OnShow();
                        }
                    }
                }

                if (_isTemplateObject)
                {
                    ItemPrefab.SetActive(false);
                }
            }
            else
            {
                // A null or non-enumerable value, or a missing prefab, brings the active count
                // down to zero.
                _itemsList.SetActiveCount(0);
            }

            _isSettingValue = false;
        }

        /// <summary>
        /// Returns the index of the first pooled item that is obj or one of its ancestors, or -1
        /// when obj is outside every item.
        /// </summary>
        int GetObjectIndex(GameObject obj)
        {
            InitializeList();

            for (int i = 0; i < _itemsList.Count; i++)
            {
                if (obj.transform.IsChildOf(_itemsList[i].transform))
                {
                    return i;
                }
            }

            return -1;
        }

        public MethodInfo GetCommandBinding(GameObject obj, string methodName, out object targetObject)
        {
            targetObject = null;
            int idx = GetObjectIndex(obj);
            return idx < 0 ? null : GetCommandBinding(idx, methodName, out targetObject);
        }

        /// <summary>
        /// The method is looked up on the element type, with the item at index as its context. A
        /// name that starts with the bound property name is cut first; with property "Items",
        /// "Items.Buy" becomes "Buy".
        /// </summary>
        public MethodInfo GetCommandBinding(int index, string methodName, out object targetObject)
        {
            targetObject = null;

            if (index < 0 || index >= _itemsList.Count)
            {
                return null;
            }

            var collectionType = GetElementType();
            if (collectionType == null)
            {
                return null;
            }

            if (methodName.StartsWith(_bindingPropertyName + "."))
            {
                methodName = methodName.Substring(_bindingPropertyName.Length + 1);
            }

            return ViewModel.FindMethod(collectionType, _itemsList[index], methodName, out targetObject);
        }

        /// <summary>
        /// The element type is the first generic argument of the bound property's type, so
        /// List&lt;Foo&gt; gives Foo. Arrays and non-generic collections give null, which makes the
        /// command lookup return null. The binding info is fetched by name once and then cached.
        /// </summary>
        private Type GetElementType()
        {
            if (_bindingInfo == null)
            {
                _bindingInfo = this.GetPropertyBindingByName();
            }

            if (_bindingInfo == null)
            {
                return null;
            }

            var type = _bindingInfo.PropertyBindingInstance.Type;
            var args = type.GetGenericArguments();
            if (args.Length < 1)
            {
                return null;
            }

            return args[0];
        }
    }
}
