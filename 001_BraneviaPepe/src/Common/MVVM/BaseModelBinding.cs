/*
 * Base for observable model objects. It keeps a duplicate-free list of observers, and when a
 * subclass reports a change it schedules, through EventProxy after a WaitForEndOfFrame, a call to
 * each observer's OnDataChanged with this model.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    public class BaseModelBinding : IModelObservable
    {
        private static readonly YieldInstruction _waitForEndOfFrame = new WaitForEndOfFrame();

        protected List<IModelObserver> _observers = new List<IModelObserver>();

        public void Subscribe(IModelObserver observer)
        {
            if (!_observers.Contains(observer))
            {
                _observers.Add(observer);
            }
        }

        public void Unsubscribe(IModelObserver observer)
        {
            if (_observers.Contains(observer))
            {
                _observers.Remove(observer);
            }
        }

        [ExcludeFromBinding]
        protected void NotifyChanges()
        {
            // The observer list is read when the deferred call runs, not when NotifyChanges is
            // called.
            EventProxy.InvokeLater(_waitForEndOfFrame, () =>
                {
                    for (int i = 0; i < _observers.Count; ++i)
                    {
                        _observers[i].OnDataChanged(this);
                    }
                });
        }
    }
}
