namespace Notifications
{
	/// <summary>
	/// Data coming back from a notification, raised by INotificationPlatform.OnReceiveNotificationBack.
	/// </summary>
	public class NotificationBackData
	{
	}
}
