/*
 * Native platform bridge: permission, device token and user info requests, scheduling and
 * cancelling local notifications, and disk space figures in bytes returned as floats.
 */
namespace Branevia.Native
{
	public interface IBraneviaNative
	{
		void RequestPermission ();

		void RequestDeviceToken ();

		void RequestUserInfo ();

		void ScheduleNotification (BraneviaNotificationConfig notification);

		void DismissNotifications ();

		void CancelNotifications ();

		void CancelNotification (int id);

        float TotalDiskSpaceInBytes();

        float FreeDiskSpaceInBytes();

        float UsedDiskSpaceInBytes();
    }
}
