/*
 * Fires the Animator trigger whose name sits at the bound index in _items. When the Animator is
 * not initialized or the object is inactive, one coroutine started through EventProxy waits, then
 * fires the trigger for the latest stored value.
 */
using System;
using System.Collections;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    [RequireComponent(typeof(Animator))]
    public class IndexBasedTriggerAnimation : Binding
    {
        [SerializeField] 
        private string[] _items;
        
        private Animator _animator;
        private Coroutine _waitForInitializeRoutine;
        private object _currentIndexValue;

        protected override void Awake()
        {
            _animator = GetComponentInParent<Animator>();
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            _currentIndexValue = val;
            SetTrigger();
        }

        private void SetTrigger()
        {
            if (_animator.isInitialized && gameObject.activeInHierarchy)
            {
                int index = Convert.ToInt32(_currentIndexValue);
                // An index at or past the end of _items, or an empty name, fires nothing.
                if (index < _items.Length && !string.IsNullOrEmpty(_items[index]))
                {
                    _animator.SetTrigger(_items[index]);
                }
            }
            else if (_waitForInitializeRoutine == null)
            {
                // The null check keeps one waiting coroutine. Further values only replace
                // _currentIndexValue, so several values during the wait fire one trigger.
                _waitForInitializeRoutine = EventProxy.StartCoroutine(SetTriggerWhenInitialized());
            }
        }

        private IEnumerator SetTriggerWhenInitialized()
        {
            yield return new WaitUntil(() => _animator.isInitialized && gameObject.activeInHierarchy);
            SetTrigger();
            _waitForInitializeRoutine = null;
        }
    }
}
