// Stand-in for the game's native device plugin (local notifications, device callbacks): no device here, so it keeps the scheduled notifications in memory.
using System.Collections.Generic;

namespace Branevia.Native
{
    /// <summary>
    /// The bridge to the native plugin. Scheduled notifications are held by id until they are
    /// cancelled; listeners get the plugin's callbacks.
    /// </summary>
    public static class BraneviaNative
    {
        private static readonly Dictionary<int, BraneviaNotificationConfig> _scheduled = new Dictionary<int, BraneviaNotificationConfig>();
        private static readonly List<IBraneviaNativeListener> _listeners = new List<IBraneviaNativeListener>();

        /// <summary>The notifications scheduled and not cancelled, as the device holds them.</summary>
        public static IEnumerable<BraneviaNotificationConfig> Scheduled
        {
            get { return _scheduled.Values; }
        }

        public static void AddListener(IBraneviaNativeListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public static void RemoveListener(IBraneviaNativeListener listener)
        {
            _listeners.Remove(listener);
        }

        /// <summary>
        /// Schedules a local notification timerMillis from now; a notification with the same id
        /// is replaced.
        /// </summary>
        public static void ScheduleNotification(int id, long timerMillis, string title, string message, string deepLink)
        {
            _scheduled[id] = new BraneviaNotificationConfig
            {
                Id = id,
                Timer = timerMillis,
                Title = title,
                Message = message,
                DeepLink = deepLink
            };
        }

        /// <summary>
        /// Clears the delivered notifications from the device's list; scheduled ones stay.
        /// </summary>
        public static void DismissNotifications()
        {
        }

        public static void CancelNotifications()
        {
            _scheduled.Clear();
        }

        public static void CancelNotification(int id)
        {
            _scheduled.Remove(id);
        }
    }
}
