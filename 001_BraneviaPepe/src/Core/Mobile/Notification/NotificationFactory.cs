/*
 * Builds a local notification presenter for a category from game item data, through one lazily
 * created shared factory. It picks the configured notification item of that category with the
 * lowest Priority value, then uses the content item whose Id matches that notification's first
 * config entry. The facade is resolved once, so it must be registered before Instance is first
 * read.
 */
using System.Linq;
using Frictionless;
using Branevia.Pepe.Core.Mobile.Notification.Local;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.Mobile.Notification
{
    public class NotificationFactory
    {
        /// <summary>
        /// Returns a singleton instance
        /// </summary>
        public static NotificationFactory Instance => _instance ?? (_instance = new NotificationFactory());

        /// <summary>
        /// GameItemFacade used to look up notification items
        /// </summary>
        private readonly GameItemFacade _gameItem;

        private static NotificationFactory _instance;

        /// <summary>
        /// Default Constructor
        /// </summary>
        private NotificationFactory()
        {
            _gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>();
        }

        /// <summary>
        /// Returns a LocalNotification defined by Category, Priority,Timer and Message
        /// </summary>
        public BaseLocalNotification GetLocalNotification(ELocalNotificationCategory category, int timer, string message)
        {

            // Created up front so every call returns a presenter, even one left without Setup when
            // nothing matches.
            var localNotificationPresenter = new BaseLocalNotification(category);

            var notifications = _gameItem.GetGameItemsByType(GameItemType.LocalNotification).Cast<GILocalNotification>();
            var notificationsContent = _gameItem.GetGameItemsByType(GameItemType.NotificationContent).Cast<GINotificationContent>();

            // Ascending order: Priority 1 wins over 3, and ties keep their source order.
            var notification = notifications.OrderBy(i => i.Priority)
                .FirstOrDefault(i => i.Category == category);

            if (notification != null)
            {
                // Only the first config id is used; First throws on an empty list.
                var localNotification = notificationsContent.FirstOrDefault(i => i.Id == notification.NotificationConfigList.First());

                if (localNotification != null)
                {
                    localNotificationPresenter.Setup(notification, localNotification, timer, message);
                }
            }

            return localNotificationPresenter;
        }
    }
}
