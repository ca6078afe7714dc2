namespace Notifications
{
	/// <summary>
	/// One notification for INotificationPlatform.PushNotifications to push.
	/// </summary>
	public class NotificationData
	{
	}
}
