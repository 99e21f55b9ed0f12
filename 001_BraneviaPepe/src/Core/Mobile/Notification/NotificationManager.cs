/*
 * Manages local notifications through the native bridge and keeps the player's on/off choice in
 * PlayerPrefs. Construction dismisses shown notifications and subscribes to the application focus
 * event, which dismisses them again on each focus change; the finalizer removes that subscription.
 * ScheduleNotification checks the stored choice first and then has the factory build and schedule
 * a notification. The class also keeps the push device token that the native base class reports.
 */
using Branevia.Native;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.Storage.PersistenceServices;
using JetBrains.Annotations;

namespace Branevia.Pepe.Core.Mobile.Notification
{
    public class NotificationManager : BaseBraneviaNative
    {
        [UsedImplicitly]
        public enum NotificationTime
        {
            /// <summary>
            /// Values are in seconds: 43200 for twelve hours, 86400 for a day.
            /// </summary>
            HalfDay = 60 * 60 * 12,
            OneDay = 60 * 60 * 24
        }
        //----------------------------------------------------------------------
        public NotificationManager()
        {
            DismissNotifications();
            Util.EventProxy.OnApplicationHasFocus.AddListener(OnApplicationFocusChanged);
        }
        //----------------------------------------------------------------------
        public bool EnableNotification
        {
            get
            {
                // HasNotificationData tells whether this value was ever saved.
                return PlayerPrefsPersistenceService.GetBool(EPersistentDataKey.EnableNotification);
            }

            set
            {
                PlayerPrefsPersistenceService.SetBool(EPersistentDataKey.EnableNotification, value);
                // Saving right after each set writes the choice to PlayerPrefs at once.
                PlayerPrefsPersistenceService.Save();
            }
        }
        //----------------------------------------------------------------------
        public bool HasNotificationData => PlayerPrefsPersistenceService.HasSavedData(EPersistentDataKey.EnableNotification);
        //----------------------------------------------------------------------
        ~NotificationManager()
        {
            Util.EventProxy.OnApplicationHasFocus.RemoveListener(OnApplicationFocusChanged);
        }
        //----------------------------------------------------------------------
        private void OnApplicationFocusChanged()
        {
            DismissNotifications();
        }
        //----------------------------------------------------------------------
        public void SetupDefaultNotifications()
        {
            // The idle task reminder fires after twelve hours and the lapsed reminder after a day,
            // matching the NotificationTime values.
            ScheduleNotification(ELocalNotificationCategory.CharacterTaskIdle, 60 * 60 * 12);
            ScheduleNotification(ELocalNotificationCategory.Lapsed, 60 * 60 * 24);
        }
        //----------------------------------------------------------------------
        public void ScheduleNotification(ELocalNotificationCategory category, int timer = 0, [CanBeNull] string message = null)
        {
            // When notifications are off, this returns before the factory runs, so no notification
            // object is built.
            if (!EnableNotification)
            {
                return;
            }

            // An omitted timer is 0 seconds and an omitted message is null.
            NotificationFactory.Instance.GetLocalNotification(category, timer, message).Schedule();
        }
        //----------------------------------------------------------------------
        public void DismissNotifications()
        {
            BraneviaNative.DismissNotifications();
        }
        //----------------------------------------------------------------------
        public void CancelNotifications()
        {
            BraneviaNative.CancelNotifications();
        }
        //----------------------------------------------------------------------
        public void CancelNotification(ELocalNotificationCategory category)
        {
            // Cancels by the category's int value.
            BraneviaNative.CancelNotification((int)category);
        }
        //----------------------------------------------------------------------
        // The device's push notification token, as the native plugin hands it over.
        public string DeviceToken { get; private set; }
        public override void OnDeviceTokenRequestComplete(string token)
        {
            DeviceToken = token;
        }
        //----------------------------------------------------------------------
        public override void OnNativeError(string error)
        {
        }
        //----------------------------------------------------------------------
    }
}
