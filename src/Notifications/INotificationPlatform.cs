/*
 * Declares a platform that pushes notification arrays and raises an event with returned
 * notification data.
 */
using System;

namespace Notifications
{
	public interface INotificationPlatform
	{
		event Action<NotificationBackData> OnReceiveNotificationBack;

        void PushNotifications(NotificationData[] a_data);
	}
}
