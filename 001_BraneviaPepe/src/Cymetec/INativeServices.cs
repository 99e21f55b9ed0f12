/*
 * Native device services: notification approval, and local notifications scheduled with a delay in
 * seconds and optional paired key and value arrays. It also covers crash, readiness signalling and
 * review requests.
 */
namespace Cymetec
{
    public interface INativeServices
    {
        void TryToApproveNotifications();
        void ScheduleLocalPushNotification(string msg, int secondsUntilShown);
        void ScheduleLocalPushNotification(string msg, int secondsUntilShown, string[] extraDataKeys,
            string[] extraDataValues);
        void ClearLocalPushNotifications();
        void Crash();
        void NotifyCymetecPlatformReady();
        void RequestAppReview();
    }
}
