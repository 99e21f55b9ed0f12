/*
 * Lets several callers share one run of an asynchronous function. ExecuteAction records the
 * caller's callbacks and starts the function only when no run is in flight; later callers just
 * join the waiting lists. When a response or error arrives, each waiting callback of that kind
 * runs once, and every waiting callback is dropped. After Dispose, ExecuteAction only collects
 * callbacks.
 */
using System;
using System.Collections.Generic;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public class SharedAsyncOperation<TR, TE> : IDisposable
            where TR : class
            where TE : class
    {
        #region Private data

        /// <summary>
        /// The wrapped function receives this object's response and error handlers and reports its
        /// outcome through them.
        /// </summary>
        public delegate void AsyncFunction(Action<TR> onResponse, Action<TE> onError);
        
        private AsyncFunction _invokeMethod;

        private readonly List<Action<TR>> _responseCallbackList;
        private readonly List<Action<TE>> _errorCallbackList;

        private bool _executing;

        #endregion

        #region Constructors

        public SharedAsyncOperation(AsyncFunction invokeMethod)
        {
            _invokeMethod = invokeMethod;

            _responseCallbackList = new List<Action<TR>>();
            _errorCallbackList = new List<Action<TE>>();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The lists are cleared and _executing reset before any callback runs, so a callback may
        /// start a new request. Callbacks after a throwing one are not run. Both lists are cleared
        /// whichever outcome arrives.
        /// </summary>
        private void SendCallbacks<TW>(List<Action<TW>> callbacks, TW obj)
        {
            var pending = callbacks.ToArray();

            _executing = false;

            _responseCallbackList.Clear();
            _errorCallbackList.Clear();

            for (int i = 0; i < pending.Length; i++)
            {
                var callback = pending[i];
                callback(obj);
            }
        }

        private void OnResponseCallback(TR response)
        {
            SendCallbacks(_responseCallbackList, response);
        }

        private void OnErrorCallback(TE error)
        {
            SendCallbacks(_errorCallbackList, error);
        }

        #endregion

        #region Public methods

        public void ExecuteAction(Action<TR> responseCallback, Action<TE> errorCallback)
        {
            // Contains uses delegate equality, so adding the same method on the same target twice
            // keeps one entry, and it runs once.
            if (responseCallback != null && !_responseCallbackList.Contains(responseCallback))
            {
                _responseCallbackList.Add(responseCallback);
            }

            if (errorCallback != null && !_errorCallbackList.Contains(errorCallback))
            {
                _errorCallbackList.Add(errorCallback);
            }

            // While a run is pending, new callers are only queued; SendCallbacks clears _executing
            // when a result arrives.
            if (_executing)
            {
                return;
            }

            if (_invokeMethod != null)
            {
                // The flag is set before the call, so a function that answers at once has cleared
                // it again by the time it returns.
                _executing = true;
                _invokeMethod(OnResponseCallback, OnErrorCallback);
            }
        }

        public void Dispose()
        {
            _invokeMethod = null;

            _responseCallbackList.Clear();
            _errorCallbackList.Clear();
        }

        #endregion
    }
}
