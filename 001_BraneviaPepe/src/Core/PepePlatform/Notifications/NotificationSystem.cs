/*
 * Unity component that schedules local notifications while the app is out of focus and clears them
 * when it returns. Losing focus runs each worker's OnExit. Gaining focus clears pending
 * notifications and runs each worker's OnEnter with the argument "null". Init runs once, from
 * Start or the first focus gain, whichever comes first, and keeps the object alive across scene
 * loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Notifications
{
    public class NotificationSystem : MonoBehaviour
    {
        private bool _init;
        private readonly List<INotificationWorker> _notificators = new List<INotificationWorker>();

        void Start()
        {
            Init();
        }

        void Init()
        {
            if (_init) return;

            // Pending local notifications are cleared at startup, before workers are added.
            Cymetec.CymetecPlatform.Instance.ClearLocalPushNotifications();
            Cymetec.CymetecPlatform.Instance.TryToApproveNotifications();

            _notificators.Add(new MissionNotificationWorker());
            DontDestroyOnLoad(this.gameObject);

            _init = true;
        }

        void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                // Called here as well so that workers exist even if focus is gained before Start
                // has run; the _init flag makes any repeat a no-op.
                Init();
                ExecuteEnter();
            }
            else
            {
                ExecuteExit();
            }
        }

        void ExecuteEnter()
        {
            Cymetec.CymetecPlatform.Instance.ClearLocalPushNotifications();
            for (int i = 0; i < _notificators.Count; i++)
            {
                _notificators[i].OnEnter("null");
            }
        }

        void ExecuteExit()
        {
            for (int i = 0; i < _notificators.Count; i++)
            {
                _notificators[i].OnExit();
            }
        }

        public static void ScheduleNotification(string msg, int secoundsUntilShown)
        {
            Cymetec.CymetecPlatform.Instance.ScheduleLocalPushNotification(msg, secoundsUntilShown);
        }
    }
}
