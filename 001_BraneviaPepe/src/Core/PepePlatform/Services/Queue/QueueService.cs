/*
 * Holds pending UI commands in priority order and runs at most one per check. A check is scheduled
 * for the next frame after each view state change, or on enqueue when asked. Each check drops
 * commands that are no longer valid, then removes and executes the first one whose CanExecute
 * passes.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.UI.Base;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue
{
    public class QueueService : IDisposable
    {
        /// <summary>
        /// Set by IgnoreNextTrigger. The next TryExecute consumes it and skips that check, even
        /// while the service is inactive.
        /// </summary>
        private bool _ignoreNext;

        protected bool _active = true;
        public bool Active
        {
            set => this._active = value;
            get => _active;
        }

        protected readonly List<BaseQueueCommand> _queue = new List<BaseQueueCommand>();
        private Coroutine _nextCheckCoroutine;

        public QueueService()
        {
            UIManager.Instance.OnAfterViewStateChange += this.OnAfterViewStateChange;
        }

        ~QueueService()
        {
            UIManager.Instance.OnAfterViewStateChange -= this.OnAfterViewStateChange;
        }

        public void Dispose()
        {
            this._queue.Clear();
            this._ignoreNext = false;
            this._active = true;
        }

        public void IgnoreNextTrigger()
        {
            this._ignoreNext = true;
        }

        public void Enqueue(BaseQueueCommand command, bool showImmediately = false)
        {
            // Keeps the list in ascending priority with ties in arrival order. Example: with
            // [1,3,5], a new 3 goes before the 5, giving [1,3,3,5]. With no greater priority
            // present it goes at the end.
            int position = this._queue.FindIndex(c => command.Priority < c.Priority);
            if (position < 0)
            {
                this._queue.Add(command);
            }
            else
            {
                this._queue.Insert(position, command);
            }

            // A check already pending will see the new command, so no second one is started.
            if (showImmediately && this._nextCheckCoroutine == null)
            {
                this._nextCheckCoroutine = EventProxy.InvokeNextFrame(TryExecute);
            }
        }

        public void TryExecute()
        {
            // Cleared first so later state changes or enqueues can schedule a fresh check.
            this._nextCheckCoroutine = null;
            if (this._ignoreNext)
            {
                this._ignoreNext = false;
                return;
            }
            this.ExecuteNext();
        }

        private void OnAfterViewStateChange(string previous, string current, int layer, object context)
        {
            // Several state changes in one frame collapse into a single check on the next frame.
            if (this._nextCheckCoroutine == null)
            {
                this._nextCheckCoroutine = EventProxy.InvokeNextFrame(TryExecute);
            }
        }

        protected void ExecuteNext()
        {
            // While inactive nothing is pruned or run, but Enqueue still adds commands.
            if (!this._active)
            {
                return;
            }
            this._queue.RemoveAll(item => !item.IsValid());
            int nextIndex = this._queue.FindIndex(item => item.CanExecute());
            if (nextIndex != -1)
            {
                BaseQueueCommand command = this._queue[nextIndex];
                // Removed before Execute so a check triggered during execution cannot run it
                // again.
                this._queue.RemoveAt(nextIndex);
                command.Execute();
            }
        }

        public bool QueueContainsCommand<T>()
            where T : BaseQueueCommand
        {
            // The is test also matches subclasses of T, and invalid commands not yet pruned still
            // count.
            for (int i = 0; i < this._queue.Count; i++)
            {
                if (this._queue[i] is T)
                {
                    return true;
                }
            }

            return false;
        }
    } 
}
