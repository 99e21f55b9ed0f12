/*
 * Turns a bound IList into one child object per element and spreads the work over several frames.
 * SetValue copies the elements into a pending list, hides surplus children and resets the cursor.
 * Update then waits _frameDelay frames and fills at most _maxItemsPerFrame slots per frame: it
 * reuses existing children by index and instantiates ItemPrefab for the rest. When the cursor
 * reaches the end, the pending list is cleared and the parameterless method named by
 * _onChangeDataDone is invoked, if Start found it on a ViewModel here or on an ancestor. Disabling
 * and destroying hide the children, or destroy them, and drop any pending work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Branevia.Pepe.Common.MVVM.Attributes;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(IList))]
    public class ListBinding : Binding
    {
        /// <summary>
        /// Spawned children, kept across SetValue calls. Slot i shows element i. Entries destroyed
        /// by HideElements stay in this list until SetValue removes them with Unity's null check.
        /// </summary>
        private readonly List<GameObject> _itemsList;
        /// <summary>
        /// Elements still to be applied by Update. A non-empty list means a population pass is
        /// running; it is cleared when every element has been applied, or when the children are
        /// hidden.
        /// </summary>
        private readonly List<object> _dataSource;
        /// <summary>
        /// Upper bound on the slots filled per Update, where 0 removes the limit; with 30 elements
        /// and a value of 12, the slots fill as 12, 12 and 6 over three frames.
        /// </summary>
        [SerializeField, UsedImplicitly] private int _maxItemsPerFrame = 12;
        [UnityEngine.Tooltip("The prefab that will be instantiated for each item in the bound collection")]
        public GameObject ItemPrefab;
        /// <summary>
        /// Number of Update calls skipped after each SetValue before filling begins; SetValue
        /// reloads it into _currFrameDelay.
        /// </summary>
        [SerializeField, UsedImplicitly] private int _frameDelay = 1;
        /// <summary>
        /// When set, OnEnable reactivates inactive children whose index is below the pending
        /// element count.
        /// </summary>
        [SerializeField, UsedImplicitly] private bool _callShowElementsOnEnable;
        /// <summary>
        /// When set, OnDisable destroys the children instead of only hiding them.
        /// </summary>
        [SerializeField, UsedImplicitly] private bool _alwaysDestroyOnDisable;
        /// <summary>
        /// When set, HideElements calls OnHide but leaves the children active;
        /// HideAndDisableFromPosition does not read this flag.
        /// </summary>
        [SerializeField, UsedImplicitly] private bool _keepObjectsEnabled;
        /// <summary>
        /// Name of a public parameterless method on an enclosing ViewModel, called each time a
        /// population pass finishes.
        /// </summary>
        [SerializeField, UsedImplicitly] private string _onChangeDataDone;
        /// <summary>
        /// True when ItemPrefab is a child of this object and serves as an in-scene template.
        /// </summary>
        private bool _isTemplateObject;
        /// <summary>
        /// The constructor only presizes the two lists.
        /// </summary>
        private ListBinding()
        {
            _itemsList = new List<GameObject>(8);
            _dataSource = new List<object>(8);
        }

        /// <summary>
        /// Cursor into _dataSource, pointing at the next element Update applies; SetValue,
        /// HideElements and the finishing step reset it to 0.
        /// </summary>
        int _index;

        protected override void Awake()
        {
            base.Awake();
            // Without a prefab, SetValue treats every value as empty, so the binding only hides
            // children.
            if (ItemPrefab == null)
            {
                Debug.LogWarning(
                    "CollectionBinding has no itemPrefab assigned so it won't do anything",
                    this
                );
                return;
            }
            if (ItemPrefab.activeSelf)
            {
                Debug.LogWarning(string.Format("TEMPLATE PREFAB {0} was left active!", ItemPrefab.name));
            }
            // A template under this object is switched off so it never shows as an item; Update
            // activates its clones explicitly.
            if (ItemPrefab.transform.IsChildOf(gameObject.transform))
            {
                ItemPrefab.SetActive(false);
                _isTemplateObject = true;
            }
        }

        protected override void Start()
        {
            // The done callback is resolved once, before base.Start runs. If no ViewModel on the
            // way up has a matching method, _methodInfo stays null and nothing is called.
            if (!string.IsNullOrEmpty(_onChangeDataDone))
            {
                ResolveViewModel(gameObject, _onChangeDataDone);
            }
            base.Start();
        }

        protected override void OnEnable()
        {
            // Right after OnDisable has cleared _dataSource, ShowElements finds no pending
            // elements and activates nothing until SetValue refills it.
            if (_callShowElementsOnEnable)
            {
                ShowElements();
            }
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            // Hiding also clears the pending data, so an interrupted pass does not resume when the
            // object is enabled again.
            HideElements(_alwaysDestroyOnDisable);
        }

        protected override void OnDestroy()
        {
            HideElements(true);
            base.OnDestroy();
        }
        
        private void ShowElements()
        {
            // Active children are skipped, and null ones or those at or past the pending count are
            // left as they are.
            for (var i = 0; i < _itemsList.Count; i++)
            {
                if (IsGameObjectActiveSelfAndNotNull(_itemsList[i]))
                {
                    continue;
                }
                if (_itemsList[i] != null && i < _dataSource.Count)
                {
                    // OnShow runs before SetActive(true), so the view model is notified while its
                    // object is still inactive.
                    var vm = _itemsList[i].GetComponent<ViewModel>();
                    if (vm != null)
                    {
                        vm.OnShow();
                    }
                    _itemsList[i].SetActive(true);
                }
            }
        }
        private void HideElements(bool destroy)
        {
            // Resetting the cursor and the pending data stops Update from continuing a population
            // pass.
            _index = 0;
            _dataSource.Clear();
            
            for (var i = 0; i < _itemsList.Count; i++)
            {
                if (IsGameObjectActiveSelfAndNotNull(_itemsList[i]))
                {
                    var vm = _itemsList[i].GetComponent<ViewModel>();
                    if (vm != null)
                    {
                        vm.OnHide();
                    }
                    // Children about to be destroyed need no deactivation, and _keepObjectsEnabled
                    // leaves them visible after OnHide.
                    if (!destroy && !_keepObjectsEnabled)
                    {
                        _itemsList[i].SetActive(false);
                    }
                }
                // Destroyed children remain in _itemsList as Unity-null references until the next
                // SetValue purges them.
                if (destroy && _itemsList[i] != null)
                {
                    Destroy(_itemsList[i]);
                }
            }
        }

        protected override void SetValue(object val)
        {
            // The previous pass is discarded, including any elements it had not applied yet.
            _dataSource.Clear();
            var valList = val as IList;
            if(valList !=null && ItemPrefab != null)
            {
                // Purges children that were destroyed, so that list indices line up with data
                // indices again.
                _itemsList.RemoveAll(item => item == null);

                // Copying the elements means that later adds or removes on the bound list do not
                // affect this pass.
                for (var i = 0; i < valList.Count; i++)
                {
                    _dataSource.Add(valList[i]);
                }

                // Only children beyond the new count are hidden; the first valList.Count keep
                // their state and are rebound in Update. With 10 children and a 4-element list,
                // children 4 to 9 are hidden and 0 to 3 are rebound.
                HideAndDisableFromPosition(valList.Count);
            }
            else
            {
                // A null value, a value that is not an IList, or a missing prefab hides every
                // child.
                HideAndDisableFromPosition(0);
            }
            _index = 0;
            // The frame delay restarts on every SetValue.
            _currFrameDelay = _frameDelay;
        }

        private void HideAndDisableFromPosition(int initialPos)
        {
            for (; initialPos < _itemsList.Count; initialPos++)
            {
                var item = _itemsList[initialPos];
                if (!IsGameObjectActiveSelfAndNotNull(item))
                {
                    continue;
                }
                var vm = item.GetComponent<ViewModel>();
                if (vm != null)
                {
                    vm.OnHide();
                }
                item.SetActive(false);
            }
        }

        int _currFrameDelay;

        [UsedImplicitly]
        private void Update()
        {
            // Nothing is pending when no SetValue has run, the last pass has finished, or hiding
            // cleared the data. An empty list therefore never reaches the finishing step or the
            // done callback.
            if (_dataSource.Count <= 0)
            {
                return;
            }

            // Counts the delay down. With _frameDelay 1, the first Update after SetValue only
            // decrements it, and filling starts on the next Update.
            if (_currFrameDelay > 0)
            {
                --_currFrameDelay;
                return;
            }

            int numUpdated = 0;
            // Stops at the per-frame limit unless it is 0, in which case all remaining elements
            // are applied in this frame.
            while (_index < _dataSource.Count && (numUpdated < _maxItemsPerFrame || _maxItemsPerFrame == 0))
            {
                if (_index < _itemsList.Count)
                {
                    var item = _itemsList[_index];
                    var vm = item.GetComponent<ViewModel>();
                    // An active child gets OnHide before it is rebound, so each rebind is a
                    // hide/show pair; an inactive child is only activated.
                    if (IsGameObjectActiveSelfAndNotNull(item))
                    {
                        if (vm != null)
                        {
                            vm.OnHide();
                        }
                    }
                    else
                    {
                        item.SetActive(true);
                    }
                    if (vm != null)
                    {
                        vm.SetData(_dataSource[_index]);
                        vm.OnShow();
                    }
                }
                else
                {
                    // The clone is parented to this transform with worldPositionStays false, so it
                    // keeps the prefab's local placement.
                    var itemObj = Instantiate(ItemPrefab, transform, false);
                    if (_isTemplateObject)
                    {
                        // Each clone is inserted at the template's current index, which pushes the
                        // template down, so the clones line up in data order just ahead of it.
                        // Clones of the inactive template start inactive and are switched on here.
                        itemObj.transform.SetSiblingIndex(ItemPrefab.transform.GetSiblingIndex());    
                        itemObj.SetActive(true);
                    }
                    
                    var vm = itemObj.GetComponent<ViewModel>();
                    if (vm != null)
                    {
                        // vm sits on the clone itself, so this activates the clone when the prefab
                        // asset was saved inactive.
                        if (!IsGameObjectActiveSelfAndNotNull(vm.gameObject))
                        {
                            vm.gameObject.SetActive(true);    
                        }
                        vm.SetData(_dataSource[_index]);
                        vm.OnShow();
                    }

                    // New slots are needed only once _index has passed every existing child, so
                    // appending keeps list index and data index equal.
                    _itemsList.Add(itemObj);
                }
                ++numUpdated;
                ++_index;
            }
            
            //Finishing step
            if (_index == _dataSource.Count)
            {
                // Reached once per pass, in the same frame as the last batch. Clearing the pending
                // list makes later Updates return early.
                _dataSource.Clear();
                _index = 0;
                // Switches the template off again if it became active in the meantime.
                if (_isTemplateObject && IsGameObjectActiveSelfAndNotNull(ItemPrefab))
                {
                    ItemPrefab.SetActive(false);
                }
                if (_methodInfo != null)
                {
                    // The done method is called with no arguments on the ViewModel where it was
                    // found.
                    _methodInfo.Invoke(_cmdTarget, new object[0]);
                }
            }
        }

        static bool IsGameObjectActiveSelfAndNotNull(GameObject theGameObject)
        {
            // Unity's overloaded null check also treats destroyed objects as null. activeSelf
            // ignores the state of the parents.
            return theGameObject != null && theGameObject.activeSelf;
        }

        private void ResolveViewModel(GameObject rootObj, string commandBinding)
        {
            if (!string.IsNullOrEmpty(commandBinding))
            {
                // Climbs from rootObj through each parent and tests the first ViewModel on every
                // level; the nearest level with a matching method wins.
                do
                {
                    var candidateViewModel = rootObj.GetComponent<ViewModel>();
                    if (candidateViewModel != null)
                    {
                        _methodInfo = ResolveMethod(candidateViewModel, commandBinding);
                        if (_methodInfo != null)
                        {
                            _cmdTarget = candidateViewModel;
                            break;
                        }
                    }
                    // The walk ends after the scene root, whose parent is null.
                    rootObj = rootObj.transform.parent != null ? rootObj.transform.parent.gameObject : null;
                } while (rootObj != null);
            }
        }

        private static MethodInfo ResolveMethod(ViewModel candidateViewModel, string methodBinding)
        {
            MethodInfo methodInfo = null;
            // GetMethod with only a name looks at public methods and throws
            // AmbiguousMatchException when several overloads share that name.
            var methodInfoCandidate = candidateViewModel.GetType().GetMethod(methodBinding);
            if (methodInfoCandidate != null)
            {
                var possibleMethodParams = methodInfoCandidate.GetParameters();
                // Only a parameterless method is accepted, matching the empty argument array
                // passed in Update.
                if (possibleMethodParams.Length == 0)
                {
                    methodInfo = methodInfoCandidate;
                }
            }
            return methodInfo;
        }
        private MethodInfo _methodInfo;
        private ViewModel _cmdTarget;
    }
}
