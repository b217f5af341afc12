// Stand-in for Prime31 Etcetera's Prime31.EtceteraAndroid: notifications and the e-mail composer are accepted and logged.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		private static readonly Dictionary<int, AndroidNotificationConfiguration> scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
		private static int lastNotificationId;

		/// <summary>
		/// No notification is ever shown: this stub only stores the configuration and logs it under
		/// an id counted up from 1, whereas Prime31 schedules a real Android notification.
		/// </summary>
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			int id = ++lastNotificationId;
			scheduled[id] = config;
			Console.WriteLine("[EtceteraAndroid] scheduleNotification {0} in {1} s (at {2:u}): {3} / {4} / {5}", id, config.secondsFromNow,
				DateTime.UtcNow.AddSeconds(config.secondsFromNow), config.title, config.subtitle, config.tickerText);
			return id;
		}

		public static void cancelNotification(int notificationId)
		{
			scheduled.Remove(notificationId);
			Console.WriteLine("[EtceteraAndroid] cancelNotification {0}", notificationId);
		}

		public static void cancelAllNotifications()
		{
			scheduled.Clear();
			Console.WriteLine("[EtceteraAndroid] cancelAllNotifications");
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath)
		{
			Console.WriteLine("[EtceteraAndroid] showEmailComposer to {0}: {1}", toAddress, subject);
		}

		public static void ResetStaticVariables()
		{
			scheduled.Clear();
			lastNotificationId = 0;
		}
	}
}
