/*
 * Shows a notification badge driven by a list of notification IDs. On the first SetValue, the
 * badge prefab is loaded from Resources once and cached in a static field shared by all instances.
 * An existing badge in the children is reused; otherwise the prefab is instantiated and its
 * RectTransform is reset. Only the first character of the first ID selects the badge state.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.UI.NotificationBadges;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    public class NotificationBinding : Binding
    {
        private const string _notificationBadgeResourcesLocation = "notification_badge";
        /// <summary>
        /// Static, so the Resources load happens at most once per run unless the load returned
        /// null.
        /// </summary>
        private static GameObject _loadedNotificationBadgePrefab;

        private NotificationBadgeBehaviour _instanceNotificationBadge;

        private bool _isInitialized;

        public NotificationBinding()
        {
        }

        protected override void SetValue(object obj)
        {
            Initialize();

            // The bound value must be null or an IEnumerable<string>; any other type makes this
            // cast throw.
            var notificationIdList = (IEnumerable<string>)obj;
            if (notificationIdList == null)
            {
                _instanceNotificationBadge.SetBadge(-1);
                return;
            }

            // A null list, an empty list, or an empty first ID all set the badge to -1.
            var firstDraw = notificationIdList.FirstOrDefault();
            if (string.IsNullOrEmpty(firstDraw))
            {
                _instanceNotificationBadge.SetBadge(-1);
                return;
            }

            // Maps the first character of the first ID to a badge number. "!" gives 0, "1" to "3"
            // give that number, "v" gives 4, and anything else gives 5; for example, ["2x", "!y"]
            // gives 2.
            switch (firstDraw[0])
            {
                case '!':
                    _instanceNotificationBadge.SetBadge(0);
                    break;
                case '3':
                    _instanceNotificationBadge.SetBadge(3);
                    break;
                case '2':
                    _instanceNotificationBadge.SetBadge(2);
                    break;
                case '1':
                    _instanceNotificationBadge.SetBadge(1);
                    break;
                case 'v':
                    _instanceNotificationBadge.SetBadge(4);
                    break;
                default:
                    _instanceNotificationBadge.SetBadge(5);
                    break;
            }
        }
    
        private void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            // The flag is set before the lookup, so Initialize runs its body only once, even if
            // the lookup or instantiation fails.
            _isInitialized = true;
            if (_loadedNotificationBadgePrefab == null)
            {
                _loadedNotificationBadgePrefab = Resources.Load<GameObject>(_notificationBadgeResourcesLocation);
            }

            // GetComponentInChildren searches this object and its active children, so a badge
            // already placed in the hierarchy is reused.
            _instanceNotificationBadge = GetComponentInChildren<NotificationBadgeBehaviour>();
            if (_instanceNotificationBadge == null)
            {
                var instanceNotificationBadgeGameObject = Object.Instantiate(_loadedNotificationBadgePrefab, transform, false);
                _instanceNotificationBadge = instanceNotificationBadgeGameObject.GetComponent<NotificationBadgeBehaviour>();
                
                // The new instance is reset to zero anchored position, no rotation and unit scale
                // under this transform.
                var rt = (RectTransform)_instanceNotificationBadge.transform;
                rt.anchoredPosition = Vector2.zero;
                rt.localRotation = Quaternion.identity;
                rt.localScale = Vector3.one;
            }
        }
    }
}
