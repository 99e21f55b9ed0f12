using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

namespace Branevia.Util
{
    /// <summary>
    /// The bridge from code that is no component to the engine loop: coroutines, delayed calls,
    /// the per-frame update and the application focus events, all run by one hidden component that
    /// is made on first use and kept across scene loads.
    /// </summary>
    public static class EventProxy
    {
        /// <summary>
        /// The component behind the proxy.
        /// </summary>
        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                RunMainThreadQueue();
                OnUpdate.Invoke();
            }

            private void OnApplicationFocus(bool hasFocus)
            {
                if (hasFocus)
                {
                    OnApplicationHasFocus.Invoke();
                }
                else
                {
                    OnApplicationLostFocus.Invoke();
                }
            }

            private void OnDestroy()
            {
                if (_runner == this)
                {
                    _runner = null;
                }
            }
        }

        public static readonly UnityEvent OnUpdate = new UnityEvent();
        public static readonly UnityEvent OnApplicationHasFocus = new UnityEvent();
        public static readonly UnityEvent OnApplicationLostFocus = new UnityEvent();

        private static Runner _runner;
        private static int _mainThreadId = -1;
        private static readonly Queue<Action> _mainThreadQueue = new Queue<Action>();

        public static bool InstanceExists
        {
            get { return _runner != null; }
        }

        private static Runner Instance
        {
            get
            {
                if (_runner == null)
                {
                    GameObject gameObject = new GameObject("EventProxy");
                    UnityEngine.Object.DontDestroyOnLoad(gameObject);
                    _runner = gameObject.AddComponent<Runner>();
                    _mainThreadId = Thread.CurrentThread.ManagedThreadId;
                }

                return _runner;
            }
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        public static void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null && _runner != null)
            {
                _runner.StopCoroutine(coroutine);
            }
        }

        public static void StopAllCoroutines()
        {
            if (_runner != null)
            {
                _runner.StopAllCoroutines();
            }
        }

        /// <summary>
        /// Starts the coroutine that the method makes.
        /// </summary>
        public static Coroutine Invoke(Func<IEnumerator> routine)
        {
            return StartCoroutine(routine());
        }

        public static Coroutine InvokeNextFrame(Action action)
        {
            return InvokeLater((YieldInstruction)null, action);
        }

        public static Coroutine InvokeAtEndOfFrame(Action action)
        {
            return InvokeLater(new WaitForEndOfFrame(), action);
        }

        /// <summary>
        /// Calls the action after the given seconds of game time, or of real time when
        /// useScaledTime is false.
        /// </summary>
        public static Coroutine InvokeLater(float seconds, Action action, bool useScaledTime = true)
        {
            return StartCoroutine(InvokeAfter(useScaledTime ? (object)new WaitForSeconds(seconds) : new WaitForSecondsRealtime(seconds), action));
        }

        /// <summary>
        /// Calls the action once the instruction is done (null: on the next frame).
        /// </summary>
        public static Coroutine InvokeLater(YieldInstruction instruction, Action action)
        {
            return StartCoroutine(InvokeAfter(instruction, action));
        }

        /// <summary>
        /// Runs the action on the engine's thread: at once when called there, else in the next
        /// update.
        /// </summary>
        public static void InvokeInMainThread(Action action)
        {
            if (_mainThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                action();
                return;
            }

            lock (_mainThreadQueue)
            {
                _mainThreadQueue.Enqueue(action);
            }
        }

        private static IEnumerator InvokeAfter(object instruction, Action action)
        {
            yield return instruction;
            action();
        }

        private static void RunMainThreadQueue()
        {
            while (true)
            {
                Action action;
                lock (_mainThreadQueue)
                {
                    if (_mainThreadQueue.Count == 0)
                    {
                        return;
                    }

                    action = _mainThreadQueue.Dequeue();
                }

                action();
            }
        }
    }
}
