/*
 * Runs delayed and repeating callbacks on the shared per-frame update event. ScheduleAction stores
 * a timer under a key built from an id and a tag. The update listener counts every timer down each
 * frame and fires it when it reaches zero. The cancel methods drop timers either by exact key or
 * by tag. A dictionary holds the timers and a parallel list fixes their iteration order; AddAction
 * and RemoveAction change both together. Dispose unhooks the listener and empties the timer
 * dictionary.
 */
using System;
using System.Collections.Generic;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Common
{
    public class ActionScheduler : IDisposable
    {
        /// <summary>
        /// Timers by key, compared through ScheduleKeyComparer, so two keys match when their
        /// combined Hash values are equal.
        /// </summary>
        private readonly Dictionary<ScheduleKey, ScheduledAction> _scheduledActions;
        /// <summary>
        /// Insertion-ordered copy of the keys that EventChecker walks by index.
        /// </summary>
        private readonly List<ScheduleKey> _keyList;
        /// <summary>
        /// Keys collected during a pass and removed only after it, so the key list is not shortened
        /// while it is being walked.
        /// </summary>
        private readonly List<ScheduleKey> _removeKeyList;

        public ActionScheduler()
        {
            _scheduledActions = new Dictionary<ScheduleKey, ScheduledAction>(ScheduleKeyComparer.Instance);
            _keyList = new List<ScheduleKey>();
            _removeKeyList = new List<ScheduleKey>();
            // Subscribes at construction, so Dispose must be called to stop this scheduler from
            // being ticked by the update event.
            EventProxy.OnUpdate.AddListener(EventChecker);
        }

        public void Dispose()
        {
            EventProxy.OnUpdate.RemoveListener(EventChecker);
            _scheduledActions.Clear();
        }

        private static ScheduleKey GetActionKey(string id, string tag)
        {
            return new ScheduleKey(id, tag);
        }

        private void AddAction(ScheduleKey key, ScheduledAction action)
        {
            _scheduledActions.Add(key, action);
            _keyList.Add(key);
        }

        private void RemoveAction(ScheduleKey key)
        {
            _scheduledActions.Remove(key);
            _keyList.Remove(key);
        }

        /// <summary>
        /// A null or empty tag contributes 0 to the key hash, the same as any other empty part.
        /// </summary>
        public bool HasScheduledAction(string id, string tag = "")
        {
            return _scheduledActions.ContainsKey(GetActionKey(id, tag));
        }

        public void CancelScheduledActions(string id, string tag = "")
        {
            var key = GetActionKey(id, tag);
            RemoveAction(key);
        }

        public bool ScheduleAction(string id, string tag, double time, Action timeOutAction, bool cyclic = false, bool unscaledDeltaTime = true)
        {
            // Returns false for a non-positive time, a missing id or tag, or a null callback, and
            // schedules nothing in that case.
            if (time <= 0d || string.IsNullOrEmpty(id) || string.IsNullOrEmpty(tag) || timeOutAction == null)
            {
                return false;
            }

            var key = GetActionKey(id, tag);
            // Rescheduling an existing key resets its countdown and replaces its settings in place
            // instead of adding a second entry. Taking the key off the pending-removal list lets a
            // one-shot callback reschedule itself: EventChecker queues the key before invoking the
            // callback, and the reschedule cancels that removal.
            if (_scheduledActions.TryGetValue(key, out var action))
            {
                _removeKeyList.Remove(key);
                action.RemainingSeconds = time;
                action.Time = time;
                action.OnTimeOutAction = timeOutAction;
                action.Cyclic = cyclic;
                action.UnscaledDeltaTime = unscaledDeltaTime;
            }
            else
            {
                action = new ScheduledAction()
                {
                    RemainingSeconds = time,
                    OnTimeOutAction = timeOutAction,
                    Time = time,
                    Cyclic = cyclic,
                    UnscaledDeltaTime = unscaledDeltaTime
                };
                AddAction(key, action);
            }

            return true;
        }

        private void EventChecker()
        {
            if (_scheduledActions.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < _keyList.Count; i++)
            {
                if (!_scheduledActions.TryGetValue(_keyList[i], out var action))
                {
                    continue;
                }

                // Each timer picks its own clock: unscaled time keeps its pace when the time scale
                // changes, while scaled time follows it.
                float deltaTime = action.UnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
                action.RemainingSeconds -= deltaTime;
                if (action.RemainingSeconds <= 0d)
                {
                    if (action.Cyclic)
                    {
                        // Adding the period instead of resetting to it keeps the overshoot. With
                        // Time 2 and 0.1 left, a 0.3 frame gives -0.2, which becomes 1.8 until the
                        // next firing.
                        action.RemainingSeconds += action.Time;
                    }
                    else
                    {
                        // One-shot timers are queued here rather than removed, so the index-based
                        // loop over the key list stays aligned.
                        _removeKeyList.Add(_keyList[i]);
                    }

                    // Invoked after the bookkeeping above, so the callback sees its timer already
                    // rearmed or already queued for removal.
                    action.OnTimeOutAction?.Invoke();
                }
            }

            for (int i = 0; i < _removeKeyList.Count; i++)
            {
                RemoveAction(_removeKeyList[i]);
            }
            _removeKeyList.Clear();
        }

        /// <summary>
        /// Matches the stored Tag by ordinal comparison; ids are not consulted.
        /// </summary>
        public void CancelScheduledActionsByTag(string schedulerTag)
        {
            for (int i = 0; i < _keyList.Count; i++)
            {
                if (string.Equals(_keyList[i].Tag, schedulerTag, StringComparison.Ordinal))
                {
                    _removeKeyList.Add(_keyList[i]);
                }
            }

            for (int i = 0; i < _removeKeyList.Count; i++)
            {
                RemoveAction(_removeKeyList[i]);
            }
            _removeKeyList.Clear();
        }

        private class ScheduledAction
        {
            public double Time;
            public double RemainingSeconds;
            public Action OnTimeOutAction;
            public bool Cyclic;
            public bool UnscaledDeltaTime;
        }

        private struct ScheduleKey
        {
            public readonly string Tag;
            public readonly int Hash;

            /// <summary>
            /// Only the tag string is kept, and the id survives only inside Hash. Hash is hash(id)
            /// * 31 + hash(tag), wrapping on overflow in the default unchecked context, and a null
            /// or empty part counts as 0.
            /// </summary>
            public ScheduleKey(string id, string tag)
            {
                Tag = tag;
                Hash = SafeGetHashCode(id) * 31 + SafeGetHashCode(tag);
            }

            private static int SafeGetHashCode(string str)
            {
                return string.IsNullOrEmpty(str) ? 0 : str.GetHashCode();
            }
        }

        private class ScheduleKeyComparer : IEqualityComparer<ScheduleKey>
        {
            public static readonly ScheduleKeyComparer Instance = new ScheduleKeyComparer();

            /// <summary>
            /// Equality is decided by Hash alone, which matches GetHashCode below.
            /// </summary>
            public bool Equals(ScheduleKey x, ScheduleKey y)
            {
                return x.Hash == y.Hash;
            }

            public int GetHashCode(ScheduleKey obj)
            {
                return obj.Hash;
            }
        }
    }
}
