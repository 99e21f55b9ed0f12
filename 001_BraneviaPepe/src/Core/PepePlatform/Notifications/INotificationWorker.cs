/*
 * Hooks NotificationSystem runs when the app gains or loses focus.
 */
namespace Branevia.Pepe.Core.PepePlatform.Notifications
{
    public abstract class INotificationWorker
    {
        public abstract void OnEnter(string arguments);
        public abstract void OnExit();
    }
}
