// Stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent): listeners added at run time are invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Keeps only listeners added at run time, in a plain list; unlike Unity, no persistent
    /// listeners set up in the Inspector are stored or invoked.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate call)
        {
            if (call != null) listeners.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            int i = listeners.FindIndex(d => d.Equals(call));
            // Only the first matching listener is removed here, while Unity removes every match.
            if (i >= 0) listeners.RemoveAt(i);
        }

        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>Calls each listener that was added when the call began, in order.</summary>
        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (Delegate d in listeners.ToArray()) call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2));
    }
}
