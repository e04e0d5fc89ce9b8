using System;
using System.Collections;
using System.Collections.Generic;
using Alvario.Modules.Core;
using UnityEngine;
namespace Alvario.Modules.Notifications
{
	/// <summary>
	/// NotificationModule provides support for sending repeating and
	/// one unique notification per Android app to an Android phone.
    /// Only supports Android devices until now.
	/// </summary>
    public class NotificationModule : MonoBehaviour, INotificationModule, IModule
    { 
        /// <summary>
        /// Error Event for Notification Module
        /// </summary> 
		public event EventHandler<NotificationModuleEventArgs> ErrorHandler;
		/// <summary>
		/// Nothing shown in this class adds to this queue. SendNotification only takes items out of
		/// it.
		/// </summary>
		private Queue<AlvarioNotification> _notifications;
		
		/// <summary>
		/// Module.OnRegister Method to initalize the module data.
		/// </summary>
		public void OnRegister()
		{
			// The queue is created here, so OnRegister must run before SendNotification reads it.
			_notifications = new Queue<AlvarioNotification>();
		}
		
		/// <summary>
		/// Module.OnGameInitialized method that will be called after the register. 
		/// </summary>
		public void OnGameInitialized()
		{
			// Currently no need to set properties for this module.
		}

		/// <summary>
		/// Dispose mehtod to clean up all data.
		/// </summary>
		public void Dispose()
		{
		}
		
		/// <summary>
		/// Send a new repeating local notification.
		/// </summary> 
		private void SendLocalNotification(RepeatingNotification notification)
		{
			// The interval is passed as both the first delay and the repeat period. The first
			// alert therefore comes one full interval after scheduling, and one day gives 86400
			// for both. The cast drops fractional seconds.
			LocalNotificationAndroid.SendRepeatingNotification
            (
				(int)notification.RequestCode, 
				(long)notification.RepeatingInterval.TotalSeconds, 
				(long)notification.RepeatingInterval.TotalSeconds, 
				notification.ActionButtonText,
				notification.NotificationText, 
				Color.white, 
				!string.IsNullOrEmpty(notification.SoundPath), 
				notification.Vibrate, 
				notification.ShowLight, 
				""
			);
		}
		
		/// <summary>
		/// Send a new local notification.
		/// </summary> 
		private void SendLocalNotification(UniqueNotification notification)
		{
			// Seconds from now until FireDateTime, measured against local DateTime.Now, so
			// FireDateTime is read as local time.
			double arg = (double)((notification.FireDateTime - DateTime.Now).TotalSeconds);
			// A fire time that has already passed raises ErrorHandler and schedules nothing.
			if (arg < 0.0)
			{
				if (ErrorHandler != null)
				{
					ErrorHandler(this,
						new NotificationModuleEventArgs{ErrorMsg	= "FireDate lays in the past!"});
				}
				return;
			}
			try
			{
				double seconds = Math.Max(0.0, arg);
				// The long cast truncates, so 90.7 seconds becomes a 90 second delay.
				LocalNotificationAndroid.SendNotification(
					(int)notification.RequestCode, 
					(long)seconds, 
					notification.ActionButtonText, 
					notification.NotificationText, 
					Color.white, 
					!string.IsNullOrEmpty(notification.SoundPath), 
					notification.Vibrate, 
					notification.ShowLight, 
					"", 
					LocalNotificationAndroid.NotificationExecuteMode.Exact);
			}
			catch (Exception ex)
			{
				// Failures from the Android call reach callers only through ErrorHandler; nothing
				// is rethrown.
				if (ErrorHandler != null)
				{
					ErrorHandler(this,
						new NotificationModuleEventArgs{ErrorMsg	= ex.Message});
				}
			}
		}
		
		/// <summary>
		/// Store a new local notification.
		/// </summary> 
		public void ScheduleLocalNotification(AlvarioNotification notification)
		{
			// Only the game's request codes, 100 to 112, are scheduled. Any other code is dropped
			// without raising ErrorHandler.
			if (notification.RequestCode > 112U || notification.RequestCode < 100U) return;
			AddNotification (notification);
		}
		
		/// <summary>
		/// Add a new local notification.
		/// </summary> 
		private void AddNotification(AlvarioNotification notification)
		{
			UniqueNotification notification2 = notification as UniqueNotification;
			if (notification2 != null)
			{
				SendLocalNotification(notification2);
				return;
			}
			// Anything that is not a UniqueNotification takes the repeating path.
			SendLocalNotification(notification as RepeatingNotification);
		}
		
		/// <summary>
		/// Cancel a notification.
		/// </summary> 
		public void CancelLocalNotification(AlvarioNotification notification)
		{
            LocalNotificationAndroid.CancelNotification((int)notification.RequestCode);
        }
		
		/// <summary>
		/// Cancel all notifications
		/// </summary> 
		public void CancelAllLocalNotifications()
		{
            // Cancels codes 100 to 112 inclusive, which covers every code ScheduleLocalNotification
            // accepts.
            for (int i = 100; i <= 112; i++)
                LocalNotificationAndroid.CancelNotification(i);
		}
		
		/// <summary>
		/// Clear all notifications from the phone status
		/// </summary> 
		public void ClearAllNotifications()
		{
            LocalNotificationAndroid.ClearAllNotifications();
		}

        private IEnumerator _actCoroutine = null;
		
		/// <summary>
		/// Start the routine to send the notifications after load of
		/// the app. This way this module needs only half the memory
		/// compared of storing all notifications.
		/// </summary>
		private IEnumerator SendNotification () 
		{
			while (_notifications.Count > 0)
			{
				AlvarioNotification notification = _notifications.Dequeue();
				if (notification is UniqueNotification)
				{
					SendLocalNotification(notification as UniqueNotification);
					continue;
				}
				SendLocalNotification(notification as RepeatingNotification);
			}
			_actCoroutine = null;
			yield break;
		}

		private const string FullClassName = "net.agasper.unitynotification.UnityNotificationManager";
		private const string MainActivityClassName = "com.unity3d.player.UnityPlayerNativeActivity";
	}
	
	public class NotificationModuleEventArgs : EventArgs
	{
		public string ErrorMsg;
	}
	
	public class AlvarioNotification
	{
 		public string ActionButtonText;
    	public string NotificationText;
    	public string ImagePath;
    	public string SoundPath;
		public bool Vibrate;
    	public bool ShowLight;
    	public uint RequestCode;
	}
	
	public class RepeatingNotification : AlvarioNotification
	{
		public TimeSpan RepeatingInterval;
	}
	
	public class UniqueNotification : AlvarioNotification
	{
		public DateTime FireDateTime;
		public TimeZoneInfo Timezone;
	}
}
