/*
 * Local notification that is set up from a notification item, its content, a timer and a message,
 * then scheduled.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.Mobile.Notification.Local
{
    public interface ILocalNotification
    {
        void Setup(GILocalNotification notification, GINotificationContent content, int timer, string message);
        void Schedule();
    }
}
