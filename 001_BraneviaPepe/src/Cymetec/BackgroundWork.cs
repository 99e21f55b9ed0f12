using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// Runs work off the main thread and hands actions back to it: what ExecuteInMainThread
    /// queues, and the completion callbacks, run in this component's Update.
    /// </summary>
    public class BackgroundWork : MonoBehaviour
    {
        private readonly Queue<Action> _mainThreadActions = new Queue<Action>();

        /// <summary>Runs work on a pool thread; onComplete (may be null) then runs on the main thread.</summary>
        public void ScheduleBackgroundWork(Action work, Action onComplete)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    LogWarning("Background work failed: " + e);
                }
                if (onComplete != null)
                {
                    ExecuteInMainThread(onComplete);
                }
            });
        }

        public void ExecuteInMainThread(Action action)
        {
            lock (_mainThreadActions)
            {
                _mainThreadActions.Enqueue(action);
            }
        }

        /// <summary>Logs from any thread; the line is written on the main thread.</summary>
        public void Log(string message)
        {
            ExecuteInMainThread(() => SPLogger.Log(message));
        }

        public void LogWarning(string message)
        {
            ExecuteInMainThread(() => SPLogger.LogWarning(message));
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (_mainThreadActions)
                {
                    if (_mainThreadActions.Count == 0)
                    {
                        return;
                    }
                    action = _mainThreadActions.Dequeue();
                }
                action();
            }
        }
    }
}
