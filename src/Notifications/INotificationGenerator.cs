/*
 * Declares a source of notification data, which it returns as an array of entries.
 */
namespace Notifications
{
	public interface INotificationGenerator
	{
		NotificationData[] GetPushNotifications();
	}
}
