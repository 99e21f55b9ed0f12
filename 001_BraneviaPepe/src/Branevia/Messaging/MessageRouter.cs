using System;
using System.Collections.Generic;

namespace Branevia.Messaging
{
    /// <summary>
    /// Static message bus: a raised message reaches the listeners added for its type (the type it is
    /// raised as), then the global listeners. Each listener is kept as often as it was added, and a
    /// removal takes one of them away.
    /// </summary>
    public static class MessageRouter
    {
        private static readonly Dictionary<Type, Delegate> _listeners = new Dictionary<Type, Delegate>();
        private static Action<object> _globalListeners;

        public static void AddListener<T>(Action<T> listener)
        {
            if (listener == null)
            {
                return;
            }

            Delegate current;
            _listeners.TryGetValue(typeof(T), out current);
            _listeners[typeof(T)] = Delegate.Combine(current, listener);
        }

        public static void RemoveListener<T>(Action<T> listener)
        {
            Delegate current;
            if (listener == null || !_listeners.TryGetValue(typeof(T), out current))
            {
                return;
            }

            Delegate remaining = Delegate.Remove(current, listener);
            if (remaining == null)
            {
                _listeners.Remove(typeof(T));
            }
            else
            {
                _listeners[typeof(T)] = remaining;
            }
        }

        public static void AddGlobalListener(Action<object> listener)
        {
            _globalListeners += listener;
        }

        public static void RemoveGlobalListener(Action<object> listener)
        {
            _globalListeners -= listener;
        }

        /// <summary>
        /// The listeners are read once before the call, so a listener added or removed while the
        /// message is delivered takes effect from the next message on.
        /// </summary>
        public static void RaiseMessage<T>(T message)
        {
            Delegate listeners;
            if (_listeners.TryGetValue(typeof(T), out listeners))
            {
                ((Action<T>)listeners)(message);
            }

            Action<object> globalListeners = _globalListeners;
            if (globalListeners != null)
            {
                globalListeners(message);
            }
        }

        /// <summary>
        /// Drops every listener, typed and global.
        /// </summary>
        public static void Reset()
        {
            _listeners.Clear();
            _globalListeners = null;
        }
    }
}
