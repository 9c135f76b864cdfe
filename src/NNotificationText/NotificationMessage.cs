/*
 * Event payload for NOTIFICATION events that carries the text to show. NotificationText.Notify
 * builds one from a format string, and OnNotification reads the text back.
 */
using NEventSystem;
using UnityEngine;

namespace NNotificationText 
{
	public class NotificationMessage : EventMessage 
	{
		private string notificationText;

		public NotificationMessage(string notificationMessage)
			: base(EEventType.NOTIFICATION, false)
		{
			notificationText = notificationMessage;
		}

		public string NotificationText
		{
			get
			{
				return notificationText;
			}
		}
	}

}
