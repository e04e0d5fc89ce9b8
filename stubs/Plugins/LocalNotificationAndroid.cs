// Stand-in for the Android local notification plugin (LocalNotificationAndroid): keeps the
// notifications it is asked to schedule and shows nothing.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotificationAndroid
{
	public enum NotificationExecuteMode
	{
		Inexact,
		Exact,
		ExactAndAllowWhileIdle
	}

	/// <summary>A scheduled notification as it was handed over. Delays are in seconds.</summary>
	public class Notification
	{
		public int Id;
		public long Delay;
		/// <summary>Seconds between repeats; 0 for a notification that fires once.</summary>
		public long RepeatInterval;
		public string Title;
		public string Message;
		public Color32 BackgroundColor;
		public bool Sound;
		public bool Vibrate;
		public bool Lights;
		public string BigIcon;
		public NotificationExecuteMode ExecuteMode;
	}

	/// <summary>
	/// Notifications scheduled and not cancelled. As on Android, a new one with the id of a
	/// scheduled one replaces it.
	/// </summary>
	public static readonly List<Notification> Scheduled = new List<Notification>();

	/// <summary>How often ClearAllNotifications was called; nothing is ever shown to clear.</summary>
	public static int ClearAllCount;

	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
	{
		Schedule(new Notification
		{
			Id = id, Delay = delay, Title = title, Message = message, BackgroundColor = bgColor,
			Sound = sound, Vibrate = vibrate, Lights = lights, BigIcon = bigIcon, ExecuteMode = executeMode
		});
	}

	public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
	{
		Schedule(new Notification
		{
			Id = id, Delay = delay, RepeatInterval = timeout, Title = title, Message = message, BackgroundColor = bgColor,
			Sound = sound, Vibrate = vibrate, Lights = lights, BigIcon = bigIcon, ExecuteMode = NotificationExecuteMode.Inexact
		});
	}

	public static void CancelNotification(int id)
	{
		Scheduled.RemoveAll(n => n.Id == id);
	}

	public static void ClearAllNotifications()
	{
		ClearAllCount++;
	}

	private static void Schedule(Notification notification)
	{
		CancelNotification(notification.Id);
		Scheduled.Add(notification);
	}
}
