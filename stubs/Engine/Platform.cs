// Stand-in for Unity's platform services (UnityEngine.SocialPlatforms, UnityEngine.iOS local notifications): held and printed.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	// The scripts import this namespace without using it.
	internal class Marker
	{
	}
}

namespace UnityEngine.iOS
{
	[Flags]
	public enum NotificationType
	{
		Badge = 1,
		Sound = 2,
		Alert = 4
	}

	public class LocalNotification
	{
		public DateTime fireDate { get; set; }
		public string alertBody { get; set; }
	}

	public static class NotificationServices
	{
		static List<LocalNotification> mScheduled = new List<LocalNotification>();

		public static LocalNotification[] scheduledLocalNotifications => mScheduled.ToArray();

		public static void RegisterForNotifications(NotificationType types) => Console.Out.WriteLine("Notifications: register " + types);

		/// <summary>
		/// Only stored and printed, where Unity's hands it to iOS to fire.
		/// </summary>
		public static void ScheduleLocalNotification(LocalNotification notification)
		{
			mScheduled.Add(notification);
			Console.Out.WriteLine("Notifications: schedule \"" + notification.alertBody + "\" at " + notification.fireDate.ToString("yyyy-MM-dd HH:mm:ss"));
		}

		public static void CancelAllLocalNotifications()
		{
			mScheduled.Clear();
			Console.Out.WriteLine("Notifications: cancel all");
		}

		/// <summary>
		/// Only prints; Unity's discards delivered notifications.
		/// </summary>
		public static void ClearLocalNotifications() => Console.Out.WriteLine("Notifications: clear delivered");
	}
}
